/*
 * Client calls for the park setup endpoints under /api/Settings: reading a park's state, checking
 * whether its database exists, posting park and transaction configuration, and finishing setup.
 * Every public method follows one pattern: send through HttpService, pass the response to
 * ErrorModelGenerator.CheckResponse, then deserialize an AdminApiBaseResponseModel and return its
 * Data or an empty default. A CustomException is rethrown untouched. Any other exception is logged
 * and rethrown as a plain Exception whose message comes from
 * ErrorModelGenerator.ConvertErrorModelToString with ErrorType.PopUp.
 */
using Microsoft.AspNetCore.Components;
using ZenreZo.Client.Utils.MainAdmin;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using ZenreZo.Client.Services;


using ZenreZo.Library.Models.ApiModels.MainAdmin.Base;
using ZenreZo.Library.Models.ApiModels.MainAdmin.Settings;
using ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks.NewFolder;

namespace ZenreZo.Client.Services.MainAdminServices.ApiServices
{
    public class SettingService
    {
        private readonly HttpService httpService;

        public SettingService(HttpService httpService)
        {
            this.httpService = httpService;
        }

        /// <summary>
        /// A null or empty name returns an empty ParkStateResponse without sending any request.
        /// None of the other name-taking methods here has this shortcut.
        /// </summary>
        public async Task<ParkStateResponse> getParkSettings(string name)
        {
            try
            {
                if (String.IsNullOrEmpty(name))
                {
                    return new ParkStateResponse();
                }
                // The name is escaped so that spaces, ampersands and other reserved characters
                // stay inside the single query value.
                var response = await httpService.Get($"/api/Settings/parkState?name={Uri.EscapeDataString(name)}", 45);

                await ErrorModelGenerator.CheckResponse(response);

                var content = await response.Content.ReadAsStringAsync();
                var result = JsonConvert.DeserializeObject<AdminApiBaseResponseModel<ParkStateResponse>>(content);
                return result?.Data ?? new ParkStateResponse();
            }
            catch (CustomException)
            {
                // Rethrown as is, so a CustomException keeps its type and message instead of being
                // wrapped by the general handler below.
                throw;
            }
            catch (Exception ex)
            {
                SentryLogger.Error(ex);
                throw new Exception(ErrorModelGenerator.ConvertErrorModelToString("Ошибка", error(ex), ErrorType.PopUp));
            }
        }
        /// <summary>
        /// There is no empty check here: a null name makes Uri.EscapeDataString throw
        /// ArgumentNullException, which the general handler turns into the pop-up error message. A
        /// missing Data falls back to false, so false can mean either no database or an empty
        /// reply.
        /// </summary>
        public async Task<bool> dbcreated(string name)
        {
            try
            {
                var response = await httpService.Get($"/api/Settings/dbcreated?name={Uri.EscapeDataString(name)}", 45);

                await ErrorModelGenerator.CheckResponse(response);


                var content = await response.Content.ReadAsStringAsync();
                var result = JsonConvert.DeserializeObject<AdminApiBaseResponseModel<bool>>(content);
                return result?.Data ?? false;
            }
            catch (CustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                SentryLogger.Error(ex);
                throw new Exception(ErrorModelGenerator.ConvertErrorModelToString("Ошибка", error(ex), ErrorType.PopUp));
            }
        }
        /// <summary>
        /// The request is posted as the body. False is returned both when the server's Data is
        /// false and when the body carries no Data at all.
        /// </summary>
        public async Task<bool> configurePark(AppConfigureRequest request)
        {
            try
            {
                var response = await httpService.Post<AppConfigureRequest>($"/api/Settings/configurePark", request);

                await ErrorModelGenerator.CheckResponse(response);

                var content = await response.Content.ReadAsStringAsync();
                var result = JsonConvert.DeserializeObject<AdminApiBaseResponseModel<bool>>(content);
                return result?.Data ?? false;
            }
            catch (CustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                SentryLogger.Error(ex);
                throw new Exception(ErrorModelGenerator.ConvertErrorModelToString("Ошибка", error(ex), ErrorType.PopUp));
            }
        }
        /// <summary>
        /// Same flow as configurePark, with a TransactionConfigure body and its own endpoint.
        /// </summary>
        public async Task<bool> configureTransactions(TransactionConfigure request)
        {
            try
            {
                var response = await httpService.Post<TransactionConfigure>($"/api/Settings/configureTransactions", request);

                await ErrorModelGenerator.CheckResponse(response);

                var content = await response.Content.ReadAsStringAsync();
                var result = JsonConvert.DeserializeObject<AdminApiBaseResponseModel<bool>>(content);
                return result?.Data ?? false;
            }
            catch (CustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                SentryLogger.Error(ex);
                throw new Exception(ErrorModelGenerator.ConvertErrorModelToString("Ошибка", error(ex), ErrorType.PopUp));
            }
        }

        /// <summary>
        /// Same flow as getParkSettings but without the empty-name shortcut; a missing Data gives a
        /// new FinishParkResponse.
        /// </summary>
        public async Task<FinishParkResponse> Finish(string name)
        {
            try
            {
                var response = await httpService.Get($"/api/Settings/Finish?name={Uri.EscapeDataString(name)}", 45);

                await ErrorModelGenerator.CheckResponse(response);

                var content = await response.Content.ReadAsStringAsync();
                var result = JsonConvert.DeserializeObject<AdminApiBaseResponseModel<FinishParkResponse>>(content);
                return result?.Data ?? new FinishParkResponse();
            }
            catch (CustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                SentryLogger.Error(ex);
                throw new Exception(ErrorModelGenerator.ConvertErrorModelToString("Ошибка", error(ex), ErrorType.PopUp));
            }
        }
        /// <summary>
        /// Logs the exception, then returns its message, or a fixed unknown-error text when the
        /// message is empty. The caller uses the result as the body of the pop-up error model.
        /// </summary>
        private string error(Exception e)
        {
            SentryLogger.Error(e);

            return string.IsNullOrEmpty(e.Message) ? "Произошла неизвестная ошибка" : e.Message;
        }
    }
}
