/*
 * Wraps the server's salary endpoints for the client: each method sends one request through the
 * shared ApiService and reads the JSON reply as a typed BaseResponse. GET calls send no body,
 * while POST calls pass a request model as the body argument. When deserialization yields null, an
 * empty BaseResponse is returned instead, so callers must inspect its contents rather than expect
 * null. Download instead returns raw file bytes and a name.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http.Headers;
using System.Resources;
using System.Security.Claims;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZenreZo.Client.Resources.Words;
using ZenreZo.Library.Models.ApiModels.BaseModel;
using ZenreZo.Library.Models.ApiModels.Drivers;
using ZenreZo.Library.Models.ApiModels.Excels;
using ZenreZo.Library.Models.ApiModels.Salaries;
using ZenreZo.Library.Models.ApiModels.SelectModels;

namespace ZenreZo.Client.Services.AppApi.DriverApi;

public class SalaryApiService
{
    /// <summary>
    /// Shared transport supplied by the constructor; every endpoint call goes through it.
    /// </summary>
    private ApiService _apiService;

    public SalaryApiService(ApiService apiService)
    {
        _apiService = apiService;
    }

    public async Task<BaseResponse<List<IdNameModel>>> DateKey()
    {
        var result = await _apiService.GetData("api/salary/DateKey", HttpMethod.Get);
        // DeserializeObject returns null for a JSON null body, so the ?? fallback gives callers an
        // empty response instead of null.
        return JsonConvert.DeserializeObject<BaseResponse<List<IdNameModel>>>(result) ??
               new BaseResponse<List<IdNameModel>>();
    }

    public async Task<BaseResponse<SalaryListResult>> Histories(HistoryRequest request)
    {
        var result = await _apiService.GetData("api/salary/Histories", HttpMethod.Post,
            request);
        return JsonConvert.DeserializeObject<BaseResponse<SalaryListResult>>(result) ??
               new BaseResponse<SalaryListResult>();
    }

    public async Task<BaseResponse<bool>> Send(SalarySendRequest request)
    {
        var result = await _apiService.GetData("api/salary/Send", HttpMethod.Post,
            request);
        return JsonConvert.DeserializeObject<BaseResponse<bool>>(result) ??
               new BaseResponse<bool>();
    }

    public async Task<BaseResponse<SalaryListResult>> ForSalary()
    {
        var result = await _apiService.GetData("api/salary/ForSalary", HttpMethod.Get);
        return JsonConvert.DeserializeObject<BaseResponse<SalaryListResult>>(result) ??
               new BaseResponse<SalaryListResult>();
    }

    public async Task<BaseResponse<List<DriverExcelData>>> ExcelData(byte[] bytes)
    {
        // The spreadsheet bytes travel as the Data property of the posted model, and the reply is
        // read as a list of DriverExcelData rows.
        SalaryExcelData model = new SalaryExcelData()
        {
            Data = bytes
        };
        var result = await _apiService.GetData("api/salary/ExcelData", HttpMethod.Post, model);
        return JsonConvert.DeserializeObject<BaseResponse<List<DriverExcelData>>>(result) ??
               new BaseResponse<List<DriverExcelData>>();
    }

    public async Task<BaseResponse<SalaryListResult>> NotFoundData(List<string> apiIds)
    {
        // The given list is assigned as is, so a null or empty list reaches the server unchanged.
        var model = new NotFoundApiRequest()
        {
            ApiIds = apiIds
        };
        var result = await _apiService.GetData("api/salary/NotFoundData", HttpMethod.Post, model);
        return JsonConvert.DeserializeObject<BaseResponse<SalaryListResult>>(result) ??
               new BaseResponse<SalaryListResult>();
    }

    public async Task<BaseResponse<bool>> UpdateSalary(SalaryDriverData model)
    {
        var result = await _apiService.GetData("api/salary/UpdateSalary", HttpMethod.Post, model);
        return JsonConvert.DeserializeObject<BaseResponse<bool>>(result) ??
               new BaseResponse<bool>();
    }

    public async Task<BaseResponse<SalaryPartnerBalance>> Balance()
    {
        var result = await _apiService.GetData("api/salary/Balance", HttpMethod.Get);
        return JsonConvert.DeserializeObject<BaseResponse<SalaryPartnerBalance>>(result) ??
               new BaseResponse<SalaryPartnerBalance>();
    }

    public async Task<(byte[] file, string fileName)> Download(DownloadRequest model)
    {
        // Unlike the other calls, this one skips JSON parsing and returns whatever bytes and file
        // name ApiService.Download produces.
        return await _apiService.Download("api/salary/Download", HttpMethod.Post, model);
    }
}
