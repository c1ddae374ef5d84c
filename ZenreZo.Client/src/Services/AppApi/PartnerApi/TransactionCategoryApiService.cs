/*
 * Fetches the transaction categories as id and name pairs with a GET through ApiService.GetData
 * and parses them into a BaseResponse. A null parse result becomes a new empty response.
 */
using Newtonsoft.Json;
using ZenreZo.Library.Models.ApiModels.BaseModel;
using ZenreZo.Library.Models.ApiModels.SelectModels;

namespace ZenreZo.Client.Services.AppApi.PartnerApi;

public class TransactionCategoryApiService
{
    private readonly ApiService _apiService;

    public TransactionCategoryApiService(ApiService apiService)
    {
        _apiService = apiService;
    }

    public async Task<BaseResponse<List<IdNameModel>>> List()
    {
        var content = await _apiService.GetData("api/transactionCategory/List", HttpMethod.Get);
        return JsonConvert.DeserializeObject<BaseResponse<List<IdNameModel>>>(content) ?? new BaseResponse<List<IdNameModel>>();
    }
}
