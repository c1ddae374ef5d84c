/*
 * Posts the main admin's statistics queries through HttpService and returns only the Data of the
 * admin envelope that comes back.
 */
using Newtonsoft.Json;
using ZenreZo.Client.Utils.MainAdmin;
using ZenreZo.Library.Models.ApiModels.MainAdmin.Base;
using ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks;

namespace ZenreZo.Client.Services.MainAdminServices.ApiServices
{
    /// <summary>
    /// The main admin's driver statistics of the parks. Errors reach the caller as exceptions, as in
    /// SettingService.
    /// </summary>
    public class StatsService
    {
        private readonly HttpService httpService;

        public StatsService(HttpService httpService)
        {
            this.httpService = httpService;
        }

        public async Task<ListBase<DriversStats>> getPartnerDatas(DateTime month, string query, bool onlySelfEmployed)
        {
            // Newtonsoft names the anonymous object's fields month, query and onlySelfEmployed
            // exactly as written here and writes month as an ISO date.
            var response = await httpService.Post($"/api/Stats/DriversStats", new { month, query, onlySelfEmployed });
            return await Read<ListBase<DriversStats>>(response);
        }

        public async Task<ListBase<ParkSelfEmpMonthLyReport>> GetActiveDriversMonthlyReport(GetMonthLyReportRequest request)
        {
            var response = await httpService.Post($"/api/Stats/MonthlyReport", request);
            return await Read<ListBase<ParkSelfEmpMonthLyReport>>(response);
        }

        private static async Task<T> Read<T>(HttpResponseMessage response) where T : class, new()
        {
            // CheckResponse runs before any parsing and throws when the status fails or the
            // envelope reports failure. A null body or a missing Data then yields a new, empty T.
            await ErrorModelGenerator.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            var result = JsonConvert.DeserializeObject<AdminApiBaseResponseModel<T>>(content);
            return result?.Data ?? new T();
        }
    }
}
