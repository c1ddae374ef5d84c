/*
 * Lists transactions by posting a request model through ApiService.GetData and parsing the answer
 * into a BaseResponse. It downloads them as a file through ApiService.Download, which returns the
 * bytes together with a file name.
 */
using Newtonsoft.Json;
using ZenreZo.Library.Models.ApiModels.BaseModel;
using ZenreZo.Library.Models.ApiModels.Transactions;

namespace ZenreZo.Client.Services.AppApi.TransactionApi;

public class TransactionApiService
{
    private readonly ApiService _apiService;

    public TransactionApiService(ApiService apiService)
    {
        _apiService = apiService;
    }

    public async Task<BaseResponse<TransactionListResult>> List(TransactionListApiRequest request)
    {
        var content = await _apiService.GetData("api/transaction/List", HttpMethod.Post, request);
        return JsonConvert.DeserializeObject<BaseResponse<TransactionListResult>>(content) ?? new BaseResponse<TransactionListResult>();
    }

    public async Task<(byte[] buffer, string fileName)> Download(DateTime from, DateTime to)
    {
        // The date range is sent as an anonymous object, so the body's property names are DtFrom
        // and DtTo.
        return await _apiService.Download("api/transaction/Download", HttpMethod.Post, new { DtFrom = from, DtTo = to });
    }
}
