/*
 * Sends contact requests for a driver: updating contacts, adding or changing a pinfl value,
 * refreshing an SMS limit and listing contacts. Update posts its model as a body; every other call
 * is a GET whose arguments are interpolated into the query string. Each raw response string is
 * deserialized into a BaseResponse, with a new default instance used when that yields null.
 */
using ZenreZo.Library.Models.ApiModels.BaseModel;
using ZenreZo.Library.Models.ApiModels.Contacts;
using Newtonsoft.Json;
using System.Net.Http;

namespace ZenreZo.Client.Services.AppApi.DriverApi
{
    public class ContactApiService
    {
        private readonly ApiService _apiService;
        public ContactApiService(ApiService apiService)
        {
            _apiService = apiService;
        }

        public async Task<BaseResponse<bool>> Update(UpdateRequest model)
        {
            return JsonConvert.DeserializeObject<BaseResponse<bool>>(await _apiService.GetData("api/contact/Update", HttpMethod.Post, model)) ?? new BaseResponse<bool>();
        }

        public async Task<BaseResponse<bool>> AddPinfl(string driverId, string pinfl)
        {
            // AddPinfl and ChangePinfl build the same query shape and differ only in the route;
            // both carry driverId and pinfl as query parameters.
            return JsonConvert.DeserializeObject<BaseResponse<bool>>(await _apiService.GetData($"api/contact/AddPinfl?driverId={driverId}&pinfl={pinfl}", HttpMethod.Get)) ?? new BaseResponse<bool>();
        }

        public async Task<BaseResponse<bool>> ChangePinfl(string driverId, string pinfl)
        {
            return JsonConvert.DeserializeObject<BaseResponse<bool>>(await _apiService.GetData($"api/contact/ChangePinfl?driverId={driverId}&pinfl={pinfl}", HttpMethod.Get)) ?? new BaseResponse<bool>();
        }

        public async Task<BaseResponse<bool>> RefreshSMSLimit(string driverId)
        {
            // Like List below, this takes only the driverId in the query string and has no request
            // body.
            return JsonConvert.DeserializeObject<BaseResponse<bool>>(await _apiService.GetData($"api/contact/RefreshSMSLimit?driverId={driverId}", HttpMethod.Get)) ?? new BaseResponse<bool>();
        }

        public async Task<BaseResponse<List<ContactList>>> List(string driverId)
        {
            return JsonConvert.DeserializeObject<BaseResponse<List<ContactList>>>(await _apiService.GetData($"api/contact/List?driverId={driverId}", HttpMethod.Get)) ?? new BaseResponse<List<ContactList>>();
        }
    }
}
