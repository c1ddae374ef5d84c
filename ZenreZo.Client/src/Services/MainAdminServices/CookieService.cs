/*
 * Reads and writes browser cookies through JavaScript interop functions named getCookie,
 * setCookie, setCookieWithExpirationDateTime and deleteCookie, which the page must define. Login
 * data and taxi-park profit lists are stored as Newtonsoft JSON under keys from Keys. Their
 * getters catch every exception and return empty objects when the cookie is missing or cannot be
 * parsed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.JSInterop;
using Keys = ZenreZo.Client.Resources.StaticKeys.Keys;
using ZenreZo.Library.Models.ApiModels.MainAdmin.AuthModels;
using ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks;
using Newtonsoft.Json;
using ZenreZo.Client.Utils.MainAdmin;

namespace ZenreZo.Client.Services.MainAdminServices
{
    public class CookieService
    {
        private readonly IJSRuntime _jsRuntime;

        public CookieService(IJSRuntime jsRuntime)
        {
            _jsRuntime = jsRuntime;
        }
        public async Task<string> GetCookie(string name)
        {
            return await _jsRuntime.InvokeAsync<string>("getCookie", name);
        }
        public async Task<LoginInfo> GetLoginInfo()
        {
            try
            {
                // A null interop result is turned into an empty string before parsing. Parse and
                // interop errors land in the catch and give a blank LoginInfo.
                var json = await GetCookie(Keys.loginData) ?? "";
                return JsonConvert.DeserializeObject<LoginInfo>(json) ?? new LoginInfo();
            }
            catch (Exception ex)
            {
                SentryLogger.Error(ex);
                return new LoginInfo();
            }
        }
        /// <summary>
        /// Same pattern as GetLoginInfo, giving an empty list on any failure.
        /// </summary>
        public async Task<List<TaxiParkProfits>> GetTaxiParkProfits()
        {
            try
            {
                var json = await GetCookie(Keys.taxiParkProfits) ?? "";
                return JsonConvert.DeserializeObject<List<TaxiParkProfits>>(json) ?? new List<TaxiParkProfits>();
            }
            catch (Exception ex)
            {
                SentryLogger.Error(ex);
                return new List<TaxiParkProfits>();
            }
        }

        /// <summary>
        /// Profits are kept for 60 minutes. Serialization or interop failures are logged and
        /// swallowed, so callers cannot tell whether the write happened.
        /// </summary>
        public async Task SetTaxiParkProfits(List<TaxiParkProfits> taxiParks)
        {
            try
            {
                var data = JsonConvert.SerializeObject(taxiParks) ?? "";
                await SetCookie(Keys.taxiParkProfits, data, 60);
            }
            catch (Exception ex)
            {
                SentryLogger.Error(ex);

            }
        }


        /// <summary>
        /// The expiry is passed to the script as a number of minutes, whereas
        /// SetCookieWithExpiryDateTime passes an absolute DateTime.
        /// </summary>
        public async Task SetCookie(string name, string value, int minutes)
        {
            await _jsRuntime.InvokeVoidAsync("setCookie", name, value, minutes);
        }

        public async Task SetCookieWithExpiryDateTime(string name, string value, DateTime expirationDateTime)
        {
            await _jsRuntime.InvokeVoidAsync("setCookieWithExpirationDateTime", name, value, expirationDateTime);
        }

        public async Task DeleteCookie(string name)
        {
            await _jsRuntime.InvokeVoidAsync("deleteCookie", name);
        }
        /// <summary>
        /// Equivalent to DeleteCookie(Keys.loginData).
        /// </summary>
        public async Task DeleteLoginData()
        {
            await _jsRuntime.InvokeVoidAsync("deleteCookie", Keys.loginData);
        }
    }
}
