/*
 * Client for the partner card and wallet endpoints under api/talnoren: balance, wallets, card
 * check, card creation and SMS confirmation, bank data by tin, and debit history. Every method
 * sends through ApiService.GetData, deserializes the returned string into a BaseResponse of the
 * expected type, and returns a new empty BaseResponse when the body deserializes to null. None of
 * them catches exceptions, so failures from GetData or malformed JSON reach the caller.
 */
using Microsoft.AspNetCore.Components;
using ZenreZo.Client.Utils.MainAdmin;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using ZenreZo.Client.Services.MainAdminServices.ApiServices;
using ZenreZo.Library.Models.ApiModels.BaseModel;
using ZenreZo.Library.Models.ApiModels.MainAdmin.Base;
using ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks;
using ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks.NewFolder;
using ZenreZo.Library.Models.ApiModels.TalnorenPartners;
using ZenreZo.Library.Models.ApiModels.Transactions;

namespace ZenreZo.Client.Services.TalnorenApi
{
    public class TalnorenApiService
    {
        private ApiService _apiService;

        public TalnorenApiService(ApiService apiService)
        {
            _apiService = apiService;
        }

        public async Task<BaseResponse<PartnerInfo>> PartnerBalance()
        {
            var content = await _apiService.GetData("api/talnoren/Balance", HttpMethod.Get, null);

            return JsonConvert.DeserializeObject<BaseResponse<PartnerInfo>>(content) ?? new BaseResponse<PartnerInfo>();
        }
        
        public async Task<BaseResponse<List<WalletModel>>> Wallets()
        {
            var content = await _apiService.GetData("api/talnoren/Wallets", HttpMethod.Get, null);

            return JsonConvert.DeserializeObject<BaseResponse<List<WalletModel>>>(content) ?? new BaseResponse<List<WalletModel>>();
        }

        /// <summary>
        /// The token and SMS text are sent as CardToken and SmsConfirmation in one POST body. The
        /// result's Data is the server's boolean.
        /// </summary>
        public async Task<BaseResponse<bool>> Confirm(string token, string sms)
        {
            ConfirmRequest confirmRequest = new()
            {
                CardToken = token,
                SmsConfirmation = sms,
            };
            var content = await _apiService.GetData("api/talnoren/Confirm", HttpMethod.Post, confirmRequest);

            return JsonConvert.DeserializeObject<BaseResponse<bool>>(content) ?? new BaseResponse<bool>();
        }

        /// <summary>
        /// Check and Create post an identical CreateCardRequest holding the card number and
        /// validity date; they differ only in the endpoint.
        /// </summary>
        public async Task<BaseResponse<CardData>> Check(string number, DateTime date)
        {
            CreateCardRequest createCardRequest = new()
            {
                Number = number,
                Validity = date,
            };
            var content = await _apiService.GetData("api/talnoren/Check", HttpMethod.Post, createCardRequest);

            return JsonConvert.DeserializeObject<BaseResponse<CardData>>(content) ?? new BaseResponse<CardData>();
        }

        public async Task<BaseResponse<CardData>> Create(string number, DateTime date)
        {
            CreateCardRequest createCardRequest = new()
            {
                Number = number,
                Validity = date,
            };
            var content = await _apiService.GetData("api/talnoren/Create", HttpMethod.Post, createCardRequest);

            return JsonConvert.DeserializeObject<BaseResponse<CardData>>(content) ?? new BaseResponse<CardData>();
        }

        public async Task<BaseResponse<BankTinData>> GetBankData(string tin)
        {
            // The tin is interpolated directly into the query string, and a null tin becomes an
            // empty value.
            var content = await _apiService.GetData($"api/talnoren/GetBankData?tin={tin}", HttpMethod.Get, null);

            return JsonConvert.DeserializeObject<BaseResponse<BankTinData>>(content) ?? new BaseResponse<BankTinData>();
        }

        public async Task<BaseResponse<List<TalnoRenWalletHistory>>> GetDebitList(DateTime dtFrom, DateTime dtTo)
        {
            // Both bounds are sent as six digits, two each for day, month and year, so the time of
            // day is dropped and the range is given in whole days. A dtFrom later than dtTo is
            // sent unchanged.
            var content = await _apiService.GetData($"api/talnoren/GetDebitList?from={dtFrom.ToString("ddMMyy")}&to={dtTo.ToString("ddMMyy")}", HttpMethod.Get, null);

            return JsonConvert.DeserializeObject<BaseResponse<List<TalnoRenWalletHistory>>>(content) ?? new BaseResponse<List<TalnoRenWalletHistory>>();
        }
    }
}
