/*
 * Each method calls ApiService.GetData with a Terms path and parses the text into a BaseResponse,
 * returning a new empty one when parsing gives null. GetSignedDocuments lists documents, GetByKey
 * reads one by its key, and Sign posts a signature request and answers only whether it succeeded.
 */
using Newtonsoft.Json;
using ZenreZo.Library.Models.ApiModels.BaseModel;
using ZenreZo.Library.Models.ApiModels.Terms;

namespace ZenreZo.Client.Services.AppApi.TermsApi;

/// <summary>
/// The terms-of-use documents of the park and their signing.
/// </summary>
public class TermsService
{
    private readonly ApiService _apiService;

    public TermsService(ApiService apiService)
    {
        _apiService = apiService;
    }

    public async Task<BaseResponse<List<SignKeyResponse>>> GetSignedDocuments()
    {
        var content = await _apiService.GetData("api/Terms/GetSignedDocuments", HttpMethod.Get);
        return JsonConvert.DeserializeObject<BaseResponse<List<SignKeyResponse>>>(content) ?? new BaseResponse<List<SignKeyResponse>>();
    }

    public async Task<BaseResponse<SignKeyResponse>> GetByKey(Guid key)
    {
        // The key goes into the query in Guid's default format: 32 hex digits in hyphen-separated
        // groups of 8-4-4-4-12.
        var content = await _apiService.GetData($"api/Terms/GetByKey?key={key}", HttpMethod.Get);
        return JsonConvert.DeserializeObject<BaseResponse<SignKeyResponse>>(content) ?? new BaseResponse<SignKeyResponse>();
    }

    public async Task<BaseResponse<bool>> Sign(SignDocumentRequest request)
    {
        var content = await _apiService.GetData("api/Terms/Sign", HttpMethod.Post, request);
        return JsonConvert.DeserializeObject<BaseResponse<bool>>(content) ?? new BaseResponse<bool>();
    }
}
