/*
 * Thin client for the token and current-user endpoints. Each method passes a path, an HTTP method
 * and an optional body to ApiService.GetData and parses the returned text with Newtonsoft.Json
 * into a BaseResponse. When parsing gives null, as it does for a JSON null, a new empty
 * BaseResponse is returned instead.
 */
using Newtonsoft.Json;
using ZenreZo.Library.Models.ApiModels;
using ZenreZo.Library.Models.ApiModels.BaseModel;
using ZenreZo.Library.Models.Authentication;

namespace ZenreZo.Client.Services.AppApi;

public class AppApiService
{
    private readonly ApiService _apiService;

    public AppApiService(ApiService apiService)
    {
        _apiService = apiService;
    }

    public async Task<BaseResponse<AuthenticatedUserModel>> GetToken(AuthenticationUserModel model)
    {
        // The login model is sent as the POST body.
        var content = await _apiService.GetData("api/Auth/GetToken", HttpMethod.Post, model);
        return JsonConvert.DeserializeObject<BaseResponse<AuthenticatedUserModel>>(content) ?? new BaseResponse<AuthenticatedUserModel>();
    }

    public async Task<BaseResponse<UserData>> GetMe()
    {
        var content = await _apiService.GetData("api/user/GetMe", HttpMethod.Get);
        return JsonConvert.DeserializeObject<BaseResponse<UserData>>(content) ?? new BaseResponse<UserData>();
    }
}
