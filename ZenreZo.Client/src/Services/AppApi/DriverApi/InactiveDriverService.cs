/*
 * Lists inactive drivers and changes a driver's state through ApiService.GetData under
 * api/InactiveDriver. Responses are deserialized into BaseResponse, with a new default instance
 * when that yields null.
 */
using ZenreZo.Library.Models.ApiModels.BaseModel;
using ZenreZo.Library.Models.ApiModels.Drivers;
using ZenreZo.Library.Models.ApiModels.Drivers.InActiveDriverModel;
using Newtonsoft.Json;
using System.Net.Http;

namespace ZenreZo.Client.Services.AppApi.DriverApi
{
    public class InactiveDriverService
    {
        private readonly ApiService _apiService;
        public InactiveDriverService(ApiService apiService)
        {
            _apiService = apiService;
        }

        public async Task<BaseResponse<bool>> ChangeDriverState(ChangeDriverStateRequest request)
        {
            // The state change is sent as a PUT with the request object as its body.
            return JsonConvert.DeserializeObject<BaseResponse<bool>>(await _apiService.GetData("api/InactiveDriver/ChangeDriverState", HttpMethod.Put, request)) ?? new BaseResponse<bool>();
        }

        public async Task<BaseResponse<InactiveDriverList>> Drivers(DateTime activeUntil, int skip = 0, int take = 50, string? search = null, bool withTotal = true, bool? withEmployment = false, bool withCommitent = false)
        {
            // activeUntil is required and is set on ActiveUntil. The other arguments mirror
            // DriverApiService.Drivers, except that withEmployment defaults to false rather than
            // null. For example, Drivers(d) posts skip 0, take 50, an empty search, withTotal
            // true, withEmployment false and withCommitent false.
            var request = new InactiveDriversListRequest
            {
                Skip = skip,
                Take = take,
                Search = search ?? "",
                WithTotal = withTotal,
                WithEmployment = withEmployment,
                WithCommitent = withCommitent,
                ActiveUntil = activeUntil
            };

            return JsonConvert.DeserializeObject<BaseResponse<InactiveDriverList>>(await _apiService.GetData("api/InactiveDriver/Drivers", HttpMethod.Post, request)) ?? new BaseResponse<InactiveDriverList>();
        }
    }
}
