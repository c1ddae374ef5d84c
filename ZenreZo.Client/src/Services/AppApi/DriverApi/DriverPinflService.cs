/*
 * Lists drivers with their pinfl data and adds a pinfl to a driver, both through
 * ApiService.GetData against the api/Pinfls routes. Responses are deserialized into BaseResponse,
 * with a new empty instance returned when that yields null.
 */
using ZenreZo.Library.Models.ApiModels.BaseModel;
using ZenreZo.Library.Models.ApiModels.Drivers;
using ZenreZo.Library.Models.ApiModels.Drivers.SelfDriverModels;
using ZenreZo.Library.Models.ApiModels.Pinfls;
using Newtonsoft.Json;
using System.Net.Http;

namespace ZenreZo.Client.Services.AppApi.DriverApi
{
    public class DriverPinflService
    {
        private readonly ApiService _apiService;
        public DriverPinflService(ApiService apiService)
        {
            _apiService = apiService;
        }


        public async Task<BaseResponse<SelfDriverPageInfo>> DriverList(int skip = 0, int take = 50, string search = null, bool withTotal = true, bool withPinfl = true)
        {
            // A null search is turned into an empty string. withPinfl is copied into the request's
            // lower-case withPinfls property.
            var request = new GetDriversPinflRequest
            {
                Skip = skip,
                Take = take,
                Search = search ?? "",
                withPinfls = withPinfl,
                WithTotal = withTotal
            };

            return JsonConvert.DeserializeObject<BaseResponse<SelfDriverPageInfo>>(await _apiService.GetData("api/Pinfls/GetPinfls", HttpMethod.Post, request)) ?? new BaseResponse<SelfDriverPageInfo>();
        }


        public async Task<BaseResponse<bool>> AddPinfl(string driverId, string pinfl)
        {
            // Uses the same query shape as ContactApiService.AddPinfl but sends it to the
            // api/Pinfls route.
            return JsonConvert.DeserializeObject<BaseResponse<bool>>(await _apiService.GetData($"api/Pinfls/AddPinfl?driverId={driverId}&pinfl={pinfl}", HttpMethod.Get)) ?? new BaseResponse<bool>();
        }
    }
}
