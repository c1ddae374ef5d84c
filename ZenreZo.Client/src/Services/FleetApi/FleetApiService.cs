/*
 * Wraps the fleet routes of the partner API. Each method asks ApiService.GetData for the raw
 * response text of one route and parses it with Newtonsoft into a BaseResponse of the expected
 * type. When the text parses to null, an empty BaseResponse is returned instead, so callers never
 * get null but must still check the response itself.
 */
using Newtonsoft.Json;
using ZenreZo.Library.Models.ApiModels.BaseModel;
using ZenreZo.Library.Models.ApiModels.Fleets;

namespace ZenreZo.Client.Services.FleetApi;

/// <summary>
/// The park's fleet data: drivers, their transactions and the work rules.
/// </summary>
public class FleetApiService
{
    private readonly ApiService _apiService;

    public FleetApiService(ApiService apiService)
    {
        _apiService = apiService;
    }

    public async Task<BaseResponse<int>> DriverCount()
    {
        var content = await _apiService.GetData("api/fleet/DriverCount", HttpMethod.Get);
        return JsonConvert.DeserializeObject<BaseResponse<int>>(content) ?? new BaseResponse<int>();
    }

    public async Task<BaseResponse<List<DriverInfo>>> Drivers(string search)
    {
        // A null search becomes an empty string, and the term is percent-escaped, so a space or an
        // ampersand in a name stays inside the search parameter.
        var content = await _apiService.GetData($"api/fleet/Drivers?search={Uri.EscapeDataString(search ?? "")}", HttpMethod.Get);
        return JsonConvert.DeserializeObject<BaseResponse<List<DriverInfo>>>(content) ?? new BaseResponse<List<DriverInfo>>();
    }

    public async Task<BaseResponse<List<FleetTransaction>>> Transactions(string driverId, DateTime from, DateTime to)
    {
        // The "s" format writes the dates in the sortable yyyy-MM-ddTHH:mm:ss form with no zone.
        // driverId goes into the query as given.
        var content = await _apiService.GetData($"api/fleet/Transactions?driverId={driverId}&from={from:s}&to={to:s}", HttpMethod.Get);
        return JsonConvert.DeserializeObject<BaseResponse<List<FleetTransaction>>>(content) ?? new BaseResponse<List<FleetTransaction>>();
    }

    public async Task<BaseResponse<List<FleetTransaction>>> ListForBank(DateTime from, DateTime to, int limit)
    {
        // This route names its range dtFrom and dtTo, not from and to as Transactions does.
        var content = await _apiService.GetData($"api/fleet/ListForBank?dtFrom={from:s}&dtTo={to:s}&limit={limit}", HttpMethod.Get);
        return JsonConvert.DeserializeObject<BaseResponse<List<FleetTransaction>>>(content) ?? new BaseResponse<List<FleetTransaction>>();
    }

    public async Task<BaseResponse<List<WorkRule>>> WorkRules()
    {
        var content = await _apiService.GetData("api/fleet/WorkRules", HttpMethod.Get);
        return JsonConvert.DeserializeObject<BaseResponse<List<WorkRule>>>(content) ?? new BaseResponse<List<WorkRule>>();
    }
}
