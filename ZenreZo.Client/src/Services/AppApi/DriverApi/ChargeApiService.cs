/*
 * Client calls for the charge endpoints: an access check for a driver, a charge, and a deposit
 * fill split into a create call and a confirm call. Each call goes through ApiService.GetData, and
 * the result is deserialized into a BaseResponse. A new default BaseResponse is substituted when
 * deserialization yields null.
 */
using ZenreZo.Library.Models.ApiModels.BaseModel;
using ZenreZo.Library.Models.ApiModels.Charges;
using Newtonsoft.Json;
using System.Net.Http;

namespace ZenreZo.Client.Services.AppApi.DriverApi
{
    public class ChargeApiService
    {
        private readonly ApiService _apiService;
        public ChargeApiService(ApiService apiService)
        {
            _apiService = apiService;
        }

        public async Task<BaseResponse<bool>> IsAccess(string driverId)
        {
            // IsAccess sends the driverId unchanged in the query string and reads back a boolean
            // result.
            return JsonConvert.DeserializeObject<BaseResponse<bool>>(await _apiService.GetData($"api/charge/IsAccess?driverId={driverId}", HttpMethod.Get)) ?? new BaseResponse<bool>();
        }

        public async Task<BaseResponse<string>> Charge(CreateChargeRequest request)
        {
            // Charge returns a string payload inside BaseResponse, unlike the boolean results of
            // most other write calls in these services.
            return JsonConvert.DeserializeObject<BaseResponse<string>>(await _apiService.GetData("api/charge/Charge", HttpMethod.Post, request)) ?? new BaseResponse<string>();
        }

        public async Task<BaseResponse<FillDepositResponse>> FillDepositCreate(FillDepositCreateRequest request)
        {
            return JsonConvert.DeserializeObject<BaseResponse<FillDepositResponse>>(await _apiService.GetData("api/charge/FillDepositCreate", HttpMethod.Post, request)) ?? new BaseResponse<FillDepositResponse>();
        }

        public async Task<BaseResponse<string>> FillDepositConfirm(FillDepositConfirmResponse request)
        {
            return JsonConvert.DeserializeObject<BaseResponse<string>>(await _apiService.GetData("api/charge/FillDepositConfirm", HttpMethod.Post, request)) ?? new BaseResponse<string>();
        }
    }
}
