/*
 * Calls the card endpoints to list, create and delete a driver's bank cards and to fetch temporary
 * ids, each through ApiService.GetData. Responses are deserialized into BaseResponse types,
 * falling back to a new empty BaseResponse when deserialization yields null.
 */
using ZenreZo.Library.Models.ApiModels.BaseModel;
using ZenreZo.Library.Models.ApiModels.Cards;
using ZenreZo.Library.Models.ApiModels.TalnorenPartners;
using Newtonsoft.Json;
using System.Net.Http;

namespace ZenreZo.Client.Services.AppApi.DriverApi
{
    public class CardApiService
    {
        private readonly ApiService _apiService;
        public CardApiService(ApiService apiService)
        {
            _apiService = apiService;
        }

        /// <summary>
        /// The driverId is interpolated into the query string as given.
        /// </summary>
        public async Task<BaseResponse<List<BankCard>>> List(string driverId)
        {
            return JsonConvert.DeserializeObject<BaseResponse<List<BankCard>>>(await _apiService.GetData($"api/card/List?driverId={driverId}", HttpMethod.Get)) ?? new BaseResponse<List<BankCard>>();
        }

        public async Task<BaseResponse<bool>> Create(CreateCardRequest request)
        {
            // The request object is passed to GetData as the POST body.
            return JsonConvert.DeserializeObject<BaseResponse<bool>>(await _apiService.GetData("api/card/Create", HttpMethod.Post, request)) ?? new BaseResponse<bool>();
        }

        public async Task<BaseResponse<bool>> Delete(int id)
        {
            // Deletion is issued as a GET with the numeric id in the query string, not as an HTTP
            // DELETE.
            return JsonConvert.DeserializeObject<BaseResponse<bool>>(await _apiService.GetData($"api/card/Delete?id={id}", HttpMethod.Get)) ?? new BaseResponse<bool>();
        }

        /// <summary>
        /// The token is sent in the query string, escaped, not in a POST body.
        /// </summary>
        public async Task<BaseResponse<TempId>> GetTempIds(string token)
        {
            return JsonConvert.DeserializeObject<BaseResponse<TempId>>(await _apiService.GetData($"api/card/GetTempIds?token={Uri.EscapeDataString(token)}", HttpMethod.Get)) ?? new BaseResponse<TempId>();
        }
    }
}
