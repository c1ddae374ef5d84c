/*
 * Reads and saves the list of exceptional drivers through ApiService.GetData. Get posts a paging
 * and search body, and Update posts the whole edited list back. Both deserialize into
 * BaseResponse, with a new default instance as the fallback for null.
 */
using ZenreZo.Library.Models.ApiModels.BaseModel;
using ZenreZo.Library.Models.ApiModels.Drivers.ExceptionalDrivers;
using Newtonsoft.Json;
using System.Net.Http;

namespace ZenreZo.Client.Services.AppApi.DriverApi
{
    public class DriverExceptionalService
    {
        private readonly ApiService _apiService;
        public DriverExceptionalService(ApiService apiService)
        {
            _apiService = apiService;
        }

        public async Task<BaseResponse<List<ExceptionalDriverModel>>> Get(int skip = 0, int take = 50, string search = "")
        {
            // Unlike the other list calls here, search defaults to an empty string and is not
            // null-coalesced, so an explicit null reaches the request unchanged.
            var request = new BaseListRequest
            {
                Search = search,
                Skip = skip,
                Take = take
            };
            return JsonConvert.DeserializeObject<BaseResponse<List<ExceptionalDriverModel>>>(await _apiService.GetData("api/DriverExceptional/GetDrivers", HttpMethod.Post, request)) ?? new BaseResponse<List<ExceptionalDriverModel>>();
        }

        public async Task<BaseResponse<bool>> Update(List<ExceptionalDriverModel> request)
        {
            return JsonConvert.DeserializeObject<BaseResponse<bool>>(await _apiService.GetData("api/DriverExceptional/Update", HttpMethod.Post, request)) ?? new BaseResponse<bool>();
        }
    }
}
