/*
 * Manages users through ApiService.GetData: it lists users and roles with GET, updates a user by
 * posting the model, and deletes a user by id. Every answer is parsed with Newtonsoft.Json into a
 * BaseResponse, and a null parse result becomes a new empty one, so callers always get an object.
 */
using Newtonsoft.Json;
using ZenreZo.Library.Models.ApiModels.BaseModel;
using ZenreZo.Library.Models.ApiModels.SelectModels;
using ZenreZo.Library.Models.ApiModels.Users;

namespace ZenreZo.Client.Services.AppApi.UserApi;

public class UserApiService
{
    private readonly ApiService _apiService;

    public UserApiService(ApiService apiService)
    {
        _apiService = apiService;
    }

    public async Task<BaseResponse<List<UserListModel>>> List()
    {
        var content = await _apiService.GetData("api/user/List", HttpMethod.Get);
        return JsonConvert.DeserializeObject<BaseResponse<List<UserListModel>>>(content) ?? new BaseResponse<List<UserListModel>>();
    }

    public async Task<BaseResponse<List<IdNameModel>>> Roles()
    {
        var content = await _apiService.GetData("api/user/Roles", HttpMethod.Get);
        return JsonConvert.DeserializeObject<BaseResponse<List<IdNameModel>>>(content) ?? new BaseResponse<List<IdNameModel>>();
    }

    public async Task<BaseResponse<bool>> Update(UserListModel user)
    {
        // The whole user model is posted, and the answer reports only success as a bool.
        var content = await _apiService.GetData("api/user/Update", HttpMethod.Post, user);
        return JsonConvert.DeserializeObject<BaseResponse<bool>>(content) ?? new BaseResponse<bool>();
    }

    public async Task<BaseResponse<bool>> Delete(string id)
    {
        // Deletion uses a GET with the id placed in the query string.
        var content = await _apiService.GetData($"api/user/Delete?id={id}", HttpMethod.Get);
        return JsonConvert.DeserializeObject<BaseResponse<bool>>(content) ?? new BaseResponse<bool>();
    }
}
