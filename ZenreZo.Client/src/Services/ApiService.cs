using System.Net.Http.Headers;
using Newtonsoft.Json;
using ZenreZo.Client.Services.MainAdminServices;

namespace ZenreZo.Client.Services;

/// <summary>
/// Calls the server the app was served from. The bearer is the token in local storage when there
/// is one, else the client's default header stays; the main admin's own calls carry the token of
/// the loginData cookie instead, whatever park token an opened park left in local storage. Bodies
/// are read for any status.
/// </summary>
public class ApiService
{
    private readonly HttpClient _httpClient;
    private readonly LocalStorageService _localStorage;
    private readonly CookieService _cookies;

    public ApiService(HttpClient httpClient, LocalStorageService localStorage, CookieService cookies)
    {
        _httpClient = httpClient;
        _localStorage = localStorage;
        _cookies = cookies;
    }

    public async Task<string> GetData(string url, HttpMethod method, object? body = null, bool asMainAdmin = false)
    {
        var response = await Send(url, method, body, asMainAdmin);
        return await response.Content.ReadAsStringAsync();
    }

    public async Task<HttpResponseMessage> PostImage(string url, MultipartFormDataContent form)
    {
        var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = form };
        await AddToken(request, false);
        return await _httpClient.SendAsync(request);
    }

    public async Task<(byte[] file, string fileName)> Download(string url, HttpMethod method, object? body = null)
    {
        var response = await Send(url, method, body, false);
        var fileName = response.Content.Headers.ContentDisposition?.FileNameStar
            ?? response.Content.Headers.ContentDisposition?.FileName?.Trim('"') ?? "";
        return (await response.Content.ReadAsByteArrayAsync(), fileName);
    }

    private async Task<HttpResponseMessage> Send(string url, HttpMethod method, object? body, bool asMainAdmin)
    {
        var request = new HttpRequestMessage(method, url);
        if (body != null)
            request.Content = new StringContent(JsonConvert.SerializeObject(body), System.Text.Encoding.UTF8, "application/json");
        await AddToken(request, asMainAdmin);
        return await _httpClient.SendAsync(request);
    }

    private async Task AddToken(HttpRequestMessage request, bool asMainAdmin)
    {
        var token = asMainAdmin ? (await _cookies.GetLoginInfo()).token : await _localStorage.GetToken();
        if (!string.IsNullOrEmpty(token))
            request.Headers.Authorization = new AuthenticationHeaderValue("bearer", token);
    }
}
