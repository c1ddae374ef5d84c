/*
 * Client calls for self-employed driver data under api/DriverSelfData: employment counts, a paged
 * driver list, prices for a date, active drivers for a date, and created self-employment records
 * for a date. Every list call turns a null search into an empty string and posts its request
 * object, while DriverCounts is a plain GET. Results are deserialized into BaseResponse, falling
 * back to a new default instance when that yields null.
 */
using ZenreZo.Library.Models.ApiModels.BaseModel;
using ZenreZo.Library.Models.ApiModels.Drivers.SelfDriverModels;
using Newtonsoft.Json;
using System.Net.Http;

namespace ZenreZo.Client.Services.AppApi.DriverApi
{
    public class DriverSelfService
    {
        private readonly ApiService _apiService;
        public DriverSelfService(ApiService apiService)
        {
            _apiService = apiService;
        }

        public async Task<BaseResponse<EmploymentCountData>> DriverCounts()
        {
            return JsonConvert.DeserializeObject<BaseResponse<EmploymentCountData>>(await _apiService.GetData("api/DriverSelfData/DriverCounts", HttpMethod.Get)) ?? new BaseResponse<EmploymentCountData>();
        }

        /// <summary>
        /// Unlike DriverApiService.Drivers, both the employment and commitent flags are nullable
        /// here and default to false rather than null.
        /// </summary>
        public async Task<BaseResponse<SelfDriverPageInfo>> DriverList(int skip = 0, int take = 50, string? search = null, bool withTotal = true, bool? withEmployment = false, bool? withCommitent = false)
        {
            var request = new RequestSelfDriverList
            {
                Skip = skip,
                Take = take,
                Search = search ?? "",
                WithTotal = withTotal,
                WithEmployment = withEmployment,
                WithCommitent = withCommitent
            };

            return JsonConvert.DeserializeObject<BaseResponse<SelfDriverPageInfo>>(await _apiService.GetData("api/DriverSelfData/Drivers", HttpMethod.Post, request)) ?? new BaseResponse<SelfDriverPageInfo>();
        }

        public async Task<BaseResponse<SelfCommitentPriceResponse>> Prices(DateTime dt)
        {
            // Prices sets only Date; the paging and search members of SelfCommitentPriceRequest
            // keep their defaults.
            var request = new SelfCommitentPriceRequest
            {
                Date = dt
            };

            return JsonConvert.DeserializeObject<BaseResponse<SelfCommitentPriceResponse>>(await _apiService.GetData("api/DriverSelfData/Prices", HttpMethod.Post, request)) ?? new BaseResponse<SelfCommitentPriceResponse>();
        }

        public async Task<BaseResponse<List<ActiveCommitent>?>> ActiveDrivers(DateTime dt, int skip = 0, int take = 50, string? search = null)
        {
            // ActiveDrivers reuses SelfCommitentPriceRequest and fills in paging and search along
            // with the date.
            var request = new SelfCommitentPriceRequest
            {
                Date = dt,
                Skip = skip,
                Take = take,
                Search = search ?? ""
            };

            // The list type inside BaseResponse is declared nullable, so the list itself may be
            // null even when the wrapper is present.
            return JsonConvert.DeserializeObject<BaseResponse<List<ActiveCommitent>?>>(await _apiService.GetData("api/DriverSelfData/GetActiveDrivers", HttpMethod.Post, request)) ?? new BaseResponse<List<ActiveCommitent>?>();
        }

        public async Task<BaseResponse<SelfEmpCreatedDriversInfo>> SelfEmpCreatedDrivers(DateTime dt, bool isOnlySuccess, int skip = 0, int take = 50, string? search = null)
        {
            // isOnlySuccess is passed through unchanged to the request's lower-case isOnlySuccess
            // property, alongside date, paging and search.
            var request = new RequestSelfEmpCreatedDriverList
            {
                Date = dt,
                isOnlySuccess = isOnlySuccess,
                Skip = skip,
                Take = take,
                Search = search ?? ""
            };

            return JsonConvert.DeserializeObject<BaseResponse<SelfEmpCreatedDriversInfo>>(await _apiService.GetData("api/DriverSelfData/GetCreatedSelfEmploymetns", HttpMethod.Post, request)) ?? new BaseResponse<SelfEmpCreatedDriversInfo>();
        }
    }
}
