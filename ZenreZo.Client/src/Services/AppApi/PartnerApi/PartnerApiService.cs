/*
 * Reads and updates the partner's information through ApiService.GetData: Get uses GET, while
 * Update and UpdateBank post their model as the body. All three parse the answer into a
 * BaseResponse of PartnerInfoModel, so an update returns the partner data the server sends back. A
 * null parse result becomes a new empty BaseResponse.
 */
using Newtonsoft.Json;
using ZenreZo.Library.Models.ApiModels.BaseModel;
using ZenreZo.Library.Models.ApiModels.Partners;

namespace ZenreZo.Client.Services.AppApi.PartnerApi;

public class PartnerApiService
{
    private readonly ApiService _apiService;

    public PartnerApiService(ApiService apiService)
    {
        _apiService = apiService;
    }

    public async Task<BaseResponse<PartnerInfoModel>> Get()
    {
        var content = await _apiService.GetData("api/partner/Get", HttpMethod.Get);
        return JsonConvert.DeserializeObject<BaseResponse<PartnerInfoModel>>(content) ?? new BaseResponse<PartnerInfoModel>();
    }

    public async Task<BaseResponse<PartnerInfoModel>> Update(PartnerInfoModel model)
    {
        var content = await _apiService.GetData("api/partner/Update", HttpMethod.Post, model);
        return JsonConvert.DeserializeObject<BaseResponse<PartnerInfoModel>>(content) ?? new BaseResponse<PartnerInfoModel>();
    }

    public async Task<BaseResponse<PartnerInfoModel>> UpdateBank(PartnerBankData model)
    {
        // Bank data is posted to its own endpoint, but the answer has the same shape as Get's.
        var content = await _apiService.GetData("api/partner/UpdateBank", HttpMethod.Post, model);
        return JsonConvert.DeserializeObject<BaseResponse<PartnerInfoModel>>(content) ?? new BaseResponse<PartnerInfoModel>();
    }
}
