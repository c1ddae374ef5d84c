/*
 * Wraps the partner API's self-employment routes. Each method gets the response text from
 * ApiService.GetData and parses it with Newtonsoft into a BaseResponse, returning an empty one
 * when the text parses to null. The address lookups form a chain: a region's id selects its
 * districts, and a district's id selects its villages. Create is the only call here that sends a
 * body.
 */
using Newtonsoft.Json;
using ZenreZo.Library.Models.ApiModels.BaseModel;
using ZenreZo.Library.Models.ApiModels.SelfEmployment;
using ZenreZo.Library.Models.ApiModels.SelfEmployment.Addresses;
using ZenreZo.Library.ServiceModels.CreateSelfEmployment;
using ZenreZo.Library.ServiceModels.SelfEmploymentCommitent;

namespace ZenreZo.Client.Services.SelfEmploymentApi;

/// <summary>
/// The self-employment registry: addresses, a person's state by PINFL, claims and certificates.
/// </summary>
public class SelfEmploymentApiService
{
    private readonly ApiService _apiService;

    public SelfEmploymentApiService(ApiService apiService)
    {
        _apiService = apiService;
    }

    public async Task<BaseResponse<List<SelfEmploymentRegions>>> GetRegions()
    {
        var content = await _apiService.GetData("api/SelfEmployment/GetRegions", HttpMethod.Get);
        return JsonConvert.DeserializeObject<BaseResponse<List<SelfEmploymentRegions>>>(content) ?? new BaseResponse<List<SelfEmploymentRegions>>();
    }

    public async Task<BaseResponse<List<SelfEmploymentDistricts>>> GetDistricts(int regionId)
    {
        // Takes the id of a region from GetRegions' list, and GetVillages in turn takes the id of
        // a district from this list.
        var content = await _apiService.GetData($"api/SelfEmployment/GetDistricts?regionId={regionId}", HttpMethod.Get);
        return JsonConvert.DeserializeObject<BaseResponse<List<SelfEmploymentDistricts>>>(content) ?? new BaseResponse<List<SelfEmploymentDistricts>>();
    }

    public async Task<BaseResponse<List<SelfEmploymentVillages>>> GetVillages(int districtId)
    {
        var content = await _apiService.GetData($"api/SelfEmployment/GetVillages?districtId={districtId}", HttpMethod.Get);
        return JsonConvert.DeserializeObject<BaseResponse<List<SelfEmploymentVillages>>>(content) ?? new BaseResponse<List<SelfEmploymentVillages>>();
    }

    public async Task<BaseResponse<CheckEmploymentAndCommintentRes>> GetEmpCommitent(string apiId, string pinfl)
    {
        // The query pairs the apiId with the person's PINFL, and both go into it as given.
        var content = await _apiService.GetData($"api/SelfEmployment/GetEmpCommitent?apiId={apiId}&pinfl={pinfl}", HttpMethod.Get);
        return JsonConvert.DeserializeObject<BaseResponse<CheckEmploymentAndCommintentRes>>(content) ?? new BaseResponse<CheckEmploymentAndCommintentRes>();
    }

    public async Task<BaseResponse<string>> Create(string apiId, bool isCreateCommitent, SelfEmploymentCreate request)
    {
        // The request travels as the POST body. isCreateCommitent goes into the query as True or
        // False, the form that bool.ToString gives.
        var content = await _apiService.GetData($"api/SelfEmployment/Create?apiId={apiId}&isCreateCommitent={isCreateCommitent}", HttpMethod.Post, request);
        return JsonConvert.DeserializeObject<BaseResponse<string>>(content) ?? new BaseResponse<string>();
    }

    public async Task<BaseResponse<string>> DownloadCertificate(string sourceId)
    {
        // The certificate comes back as a string inside the BaseResponse, not as raw bytes.
        var content = await _apiService.GetData($"api/SelfEmployment/DownloadCertificate?sourceId={sourceId}", HttpMethod.Get);
        return JsonConvert.DeserializeObject<BaseResponse<string>>(content) ?? new BaseResponse<string>();
    }

    public async Task<BaseResponse<SelfEmploymentSettings>> GetSettings()
    {
        var content = await _apiService.GetData("api/SelfEmployment/GetSettings", HttpMethod.Get);
        return JsonConvert.DeserializeObject<BaseResponse<SelfEmploymentSettings>>(content) ?? new BaseResponse<SelfEmploymentSettings>();
    }
}
