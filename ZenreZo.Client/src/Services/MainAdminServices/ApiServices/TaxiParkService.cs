/*
 * Calls the main admin's park and park-settings routes through HttpService. GET calls give up
 * after 45 seconds, while POST calls rely on the client's own timeout. Most methods hand the whole
 * envelope to the caller, but the balance history, driver turnover and settings getters unwrap
 * Data and fall back to an empty object. GetTalnorenFillCharge builds on GetSettings and reads
 * only its YandexConfig.
 */
using Newtonsoft.Json;
using ZenreZo.Client.Utils.MainAdmin;
using ZenreZo.Library.Models.ApiModels.Config;
using ZenreZo.Library.Models.ApiModels.MainAdmin.AuthModels;
using ZenreZo.Library.Models.ApiModels.MainAdmin.Base;
using ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks;
using ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks.NewFolder;

namespace ZenreZo.Client.Services.MainAdminServices.ApiServices
{
    /// <summary>
    /// The main admin's parks. Like SettingService, every answer passes ErrorModelGenerator.CheckResponse,
    /// so a refusal reaches the caller as a CustomException carrying the server's message.
    /// </summary>
    public class TaxiParkService
    {
        private readonly HttpService httpService;

        public TaxiParkService(HttpService httpService)
        {
            this.httpService = httpService;
        }

        /// <summary>
        /// Any envelope returned here has already passed CheckResponse, so its Success is true.
        /// </summary>
        public async Task<AdminApiBaseResponseModel<GetTaxiParkModel>> GetParkList(GetTaxiParksRequest request) =>
            await Read<AdminApiBaseResponseModel<GetTaxiParkModel>>(await httpService.Post("/api/TaxiParks/List", request));

        /// <summary>
        /// Delete is a GET that carries the id in the query string and is bounded by the 45-second
        /// timeout.
        /// </summary>
        public async Task<AdminApiBaseResponseModel<bool>> DeleteTaxiPark(Guid id) =>
            await Read<AdminApiBaseResponseModel<bool>>(await httpService.Get($"/api/TaxiParks/Delete?id={id}", 45));

        public async Task<AdminApiBaseResponseModel<bool>> ChangeStatus(DisableEnableTaxiPark request) =>
            await Read<AdminApiBaseResponseModel<bool>>(await httpService.Post("/api/TaxiParks/ChangeStatus", request));

        public async Task<AdminApiBaseResponseModel<CreateTaxiParkApiResponse>> CreateTaxiPark(TaxiParkCreateModal request) =>
            await Read<AdminApiBaseResponseModel<CreateTaxiParkApiResponse>>(await httpService.Post("/api/TaxiParks/Create", request));

        /// <summary>
        /// The park's own token for the partner pages; the answer is a bare LoginResponse.
        /// </summary>
        public async Task<LoginResponse> GetToken(string nameOrDomain)
        {
            var response = await httpService.Get($"/api/TaxiParks/GetToken?name={Uri.EscapeDataString(nameOrDomain)}", 45);
            // CheckResponse runs only on a failed status. A successful body here is a bare
            // LoginResponse, which has no Success field, so read as an envelope it would count as
            // a failure and be thrown.
            if (!response.IsSuccessStatusCode)
                await ErrorModelGenerator.CheckResponse(response);
            // A body that parses to null gives an empty LoginResponse, which holds no token.
            return JsonConvert.DeserializeObject<LoginResponse>(await response.Content.ReadAsStringAsync()) ?? new LoginResponse();
        }

        /// <summary>
        /// When Data is missing, an empty list is returned instead of null.
        /// </summary>
        public async Task<List<TalnoRenWalletHistory>> GetBalanceHistory(Guid id) =>
            (await Read<AdminApiBaseResponseModel<List<TalnoRenWalletHistory>>>(await httpService.Get($"/api/TaxiParks/BalanceHistory?id={id}", 45))).Data
            ?? new List<TalnoRenWalletHistory>();

        /// <summary>
        /// Each date is written as yyyy-MM-dd. A null start or end interpolates as an empty string,
        /// so that parameter is sent with no value, as in start=&amp;end=.
        /// </summary>
        public async Task<TaxiParksDriverTransactionsResponse> GetDriverTransactions(Guid id, DateTime? start, DateTime? end) =>
            (await Read<AdminApiBaseResponseModel<TaxiParksDriverTransactionsResponse>>(await httpService.Get(
                $"/api/TaxiParks/DriverTransactions?id={id}&start={start:yyyy-MM-dd}&end={end:yyyy-MM-dd}", 45))).Data
            ?? new TaxiParksDriverTransactionsResponse();

        // Used only by the unhosted _AddTaxiPark form.
        public async Task<AdminApiBaseResponseModel<bool>> ConfigureTaxiPark(ApplicationSettingModel settings, bool isUpdate) =>
            await Read<AdminApiBaseResponseModel<bool>>(await httpService.Post("/api/Settings/configurePark", settings));

        /// <summary>The park's fill and charge categories, saved as the wizard's transactions step saves them.</summary>
        public async Task<AdminApiBaseResponseModel<bool>> ConfigureTalnorenChargeFill(TalnorenChargeFillUpdateRequest request) =>
            await Read<AdminApiBaseResponseModel<bool>>(await httpService.Post("/api/Settings/configureTransactions", new TransactionConfigure
            {
                ParkName = request.TaxiParkName,
                YandexConfig = new YandexConfig { TransactionCategoryId = request.Fill, TransactionChargeCategoryId = request.Charge }
            }));

        /// <summary>
        /// The name is escaped, and only appSettings of the parkState answer is kept. A missing
        /// Data or appSettings gives a default ApplicationSettingModel.
        /// </summary>
        public async Task<ApplicationSettingModel> GetSettings(string name) =>
            (await Read<AdminApiBaseResponseModel<ZenreZo.Library.Models.ApiModels.MainAdmin.Settings.ParkStateResponse>>(
                await httpService.Get($"/api/Settings/parkState?name={Uri.EscapeDataString(name)}", 45))).Data?.appSettings ?? new ApplicationSettingModel();

        /// <summary>
        /// With no YandexConfig, both categories come back as empty strings. The charge category is
        /// passed second and the fill category third.
        /// </summary>
        public async Task<TalnorenChargeFillUpdateRequest> GetTalnorenFillCharge(string name)
        {
            var yandex = (await GetSettings(name)).YandexConfig;
            return new TalnorenChargeFillUpdateRequest(name, yandex?.TransactionChargeCategoryId ?? "", yandex?.TransactionCategoryId ?? "");
        }

        /// <summary>The park's site has been opened: its database counts as created.</summary>
        public async Task SiteInitlized(string name) =>
            await Read<AdminApiBaseResponseModel<bool>>(await httpService.Get($"/api/Settings/dbcreated?name={Uri.EscapeDataString(name)}", 45));

        /// <summary>
        /// Unlike StatsService.Read, T here is the whole envelope, so the parsed body itself is
        /// returned. A body that parses to null gives new T().
        /// </summary>
        private static async Task<T> Read<T>(HttpResponseMessage response) where T : new()
        {
            await ErrorModelGenerator.CheckResponse(response);
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync()) ?? new T();
        }
    }
}
