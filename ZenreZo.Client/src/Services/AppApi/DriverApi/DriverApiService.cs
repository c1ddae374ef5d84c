/*
 * Client wrapper for the driver endpoints: paged driver lists, a detail lookup, a driver's
 * transactions, and three PUT actions (Lock, Fine, ApiId). The list calls assemble a
 * RequestDriverList body from their arguments and POST it. The lookups are GETs with the id in the
 * query string, and the actions PUT their request objects. Every call goes through
 * ApiService.GetData and deserializes the returned string into a BaseResponse, returning a fresh
 * default BaseResponse when the result is null.
 */
using ZenreZo.Library.Models.ApiModels.BaseModel;
using ZenreZo.Library.Models.ApiModels.Drivers;
using ZenreZo.Library.Models.ApiModels.Drivers.ApiRequestModels;
using ZenreZo.Library.Models.ApiModels.Pinfls;
using Newtonsoft.Json;
using System.Net.Http;

namespace ZenreZo.Client.Services.AppApi.DriverApi
{
    public class DriverApiService
    {
        private readonly ApiService _apiService;
        public DriverApiService(ApiService apiService)
        {
            _apiService = apiService;
        }

        /// <summary>
        /// Posts a full list request (skip, take, search and flags) to
        /// api/driver/Drivers. A null search is sent as an empty string. With the defaults it
        /// requests skip 0, take 50.
        /// </summary>
        public async Task<BaseResponse<DriverPageInfo>> Drivers(int skip = 0, int take = 50, string? search = null, bool withTotal = true, bool? withEmployment = null, bool withCommitent = false)
        {
            // withEmployment is a nullable bool passed through as is, so a caller can leave it
            // null rather than picking true or false. withCommitent is not nullable and defaults
            // to false.
            var request = new RequestDriverList
            {
                Skip = skip,
                Take = take,
                Search = search ?? "",
                WithTotal = withTotal,
                WithEmployment = withEmployment,
                WithCommitent = withCommitent
            };

            // For example, Drivers(search: "abc") posts skip 0, take 50, search "abc", withTotal
            // true, withEmployment null and withCommitent false, then returns the DriverPageInfo
            // inside BaseResponse.
            return JsonConvert.DeserializeObject<BaseResponse<DriverPageInfo>>(await _apiService.GetData("api/driver/Drivers", HttpMethod.Post, request)) ?? new BaseResponse<DriverPageInfo>();
        }

        /// <summary>
        /// Builds the same request as Drivers, field for field, and differs only in the target
        /// endpoint. Keep the two in step when RequestDriverList changes.
        /// </summary>
        public async Task<BaseResponse<DriverPageInfo>> DriversNoBot(int skip = 0, int take = 50, string? search = null, bool withTotal = true, bool? withEmployment = null, bool withCommitent = false)
        {
            var request = new RequestDriverList
            {
                Skip = skip,
                Take = take,
                Search = search ?? "",
                WithTotal = withTotal,
                WithEmployment = withEmployment,
                WithCommitent = withCommitent
            };

            // Uses the same deserialization and null fallback as Drivers, so both return
            // DriverPageInfo.
            return JsonConvert.DeserializeObject<BaseResponse<DriverPageInfo>>(await _apiService.GetData("api/Driver/DriversNoBot", HttpMethod.Post, request)) ?? new BaseResponse<DriverPageInfo>();
        }

        public async Task<BaseResponse<DriverDetailInfoModel>> Detail(int id)
        {
            // Detail takes the numeric id, while GetTransactionsById takes the string driverId;
            // both are placed in the query string as given.
            return JsonConvert.DeserializeObject<BaseResponse<DriverDetailInfoModel>>(await _apiService.GetData($"api/driver/Detail?id={id}", HttpMethod.Get)) ?? new BaseResponse<DriverDetailInfoModel>();
        }

        public async Task<BaseResponse<List<DriverTransactions>>> GetTransactionsById(string driverId)
        {
            return JsonConvert.DeserializeObject<BaseResponse<List<DriverTransactions>>>(await _apiService.GetData($"api/driver/GetTransactionsById?driverId={driverId}", HttpMethod.Get)) ?? new BaseResponse<List<DriverTransactions>>();
        }

        public async Task<BaseResponse<bool>> Lock(DriverLockRequest driver)
        {
            // Lock, Fine and ApiId use HttpMethod.Put with their request object as the body and
            // return only a boolean result.
            return JsonConvert.DeserializeObject<BaseResponse<bool>>(await _apiService.GetData("api/driver/Lock", HttpMethod.Put, driver)) ?? new BaseResponse<bool>();
        }

        public async Task<BaseResponse<bool>> Fine(DriverFineRequest driver)
        {
            return JsonConvert.DeserializeObject<BaseResponse<bool>>(await _apiService.GetData("api/driver/Fine", HttpMethod.Put, driver)) ?? new BaseResponse<bool>();
        }

        public async Task<BaseResponse<bool>> ApiId(DriverApiIdRequest driver)
        {
            return JsonConvert.DeserializeObject<BaseResponse<bool>>(await _apiService.GetData("api/driver/ApiId", HttpMethod.Put, driver)) ?? new BaseResponse<bool>();
        }
    }
}
