/*
 * Wraps the bank-transaction endpoints for the client. Each method builds a relative route, hands
 * it to the shared ApiService through GetData, and deserializes the returned string with
 * Newtonsoft.Json into a BaseResponse. When deserialization yields null, a new default
 * BaseResponse is returned, so callers never receive null from these methods.
 */
using ZenreZo.Library.Models.ApiModels.BaseModel;
using ZenreZo.Library.Models.ApiModels.Transactions;
using Newtonsoft.Json;
using System.Net.Http;

namespace ZenreZo.Client.Services.AppApi.DriverApi
{
    public class BankTransactionApiService
    {
        private readonly ApiService _apiService;
        public BankTransactionApiService(ApiService apiService)
        {
            _apiService = apiService;
        }

        public async Task<BaseResponse<bool>> LoadInitData()
        {
            return JsonConvert.DeserializeObject<BaseResponse<bool>>(await _apiService.GetData("api/bankTrans/LoadInitData", HttpMethod.Get)) ?? new BaseResponse<bool>();
        }

        /// <summary>
        /// Paging is passed straight through in the query string; for example skip 20, take 10
        /// requests api/bankTrans/List?skip=20&amp;take=10.
        /// </summary>
        public async Task<BaseResponse<List<BankTransactionModel>>> List(int skip, int take)
        {
            return JsonConvert.DeserializeObject<BaseResponse<List<BankTransactionModel>>>(await _apiService.GetData($"api/bankTrans/List?skip={skip}&take={take}", HttpMethod.Get)) ?? new BaseResponse<List<BankTransactionModel>>();
        }

        public async Task<BaseResponse<bool>> Send(BankTransactionModel model, long amount, bool withPartner)
        {
            // Send wraps its three arguments into one BankTransactionSendRequest, which is posted
            // as the body to api/bankTrans/Send.
            var content = new BankTransactionSendRequest
            {
                Amount = amount,
                Model = model,
                WithPartner = withPartner
            };
            return JsonConvert.DeserializeObject<BaseResponse<bool>>(await _apiService.GetData("api/bankTrans/Send", HttpMethod.Post, content)) ?? new BaseResponse<bool>();
        }
    }
}
