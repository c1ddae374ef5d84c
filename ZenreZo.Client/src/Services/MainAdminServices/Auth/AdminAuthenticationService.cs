/*
 * Logs an admin in against /api/Auth/login. On success it stores the token, user name, role and
 * expiry as a JSON cookie and tells the app's AuthStateProvider that the user is authenticated. An
 * unauthorized reply becomes an exception carrying the server's body, while any other failing
 * status returns an empty LoginResponse.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.Authorization;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using ZenreZo.Client.Authentication;
using Keys = ZenreZo.Client.Resources.StaticKeys.Keys;
using ZenreZo.Client.Utils.MainAdmin;
using ZenreZo.Library.Models.ApiModels.MainAdmin.AuthModels;
using ZenreZo.Client.Services;
using Newtonsoft.Json;

namespace ZenreZo.Client.Services.MainAdminServices.Auth
{
    public class AdminAuthenticationService
    {
        private readonly HttpService httpService;
        private readonly CookieService cookieService;
        private readonly AuthenticationStateProvider _AUTHStateProvider;

        public AdminAuthenticationService(HttpService httpService, AuthenticationStateProvider AUTHStateProvider, CookieService cookieService)
        {
            this.cookieService = cookieService;
            this.httpService = httpService;
            _AUTHStateProvider = AUTHStateProvider;
        }
        /// <summary>
        /// Every exception, including the one thrown for a 401, is logged and rethrown as a new
        /// Exception with the same message, so callers can show ex.Message directly.
        /// </summary>
        public async Task<LoginResponse> GetToken(LoginRequest userDto)
        {
            try
            {
                var result = await httpService.Post<LoginRequest>(@$"/api/Auth/login", userDto);
                Console.WriteLine(result);
                if (result.IsSuccessStatusCode)
                {
                    var content = await result.Content.ReadAsStringAsync();
                    var data = JsonConvert.DeserializeObject<LoginResponse>(content);
                    // The user name comes from the request, not from the server reply. The token,
                    // role and expiry are null when the body did not parse.
                    LoginInfo loginData = new()
                    {
                        token = data?.token,
                        UserName = userDto.UserName,
                        userRole = data?.role,
                        expiryTime = data?.expiryTime
                    };
                    string loginJson = JsonConvert.SerializeObject(loginData);
                    // The cookie lasts 120 minutes. The provider is notified only after this
                    // write, receiving the token or an empty string when none came back. The cast
                    // on the next line requires the registered AuthenticationStateProvider to be
                    // an AuthStateProvider.
                    await cookieService.SetCookie(Keys.loginData, loginJson, 120);
                    ((AuthStateProvider)_AUTHStateProvider).NotifyUserAuthentication(loginData.token ?? "");
                    return data ?? new LoginResponse();
                }
                else if (result.StatusCode == HttpStatusCode.Unauthorized)
                {
                    var errorContent = await result.Content.ReadAsStringAsync();
                    SentryLogger.Error(errorContent);
                    throw new Exception(errorContent);
                }
                else
                {
                    // Statuses other than success and 401 are not treated as errors, so callers
                    // get a LoginResponse with no token.
                    return new LoginResponse();
                }
            }
            catch (Exception ex)
            {
                SentryLogger.Error(ex);
                throw new Exception(ex.Message);
            }
        }

        public void Logout()
        {
        }
    }
}
