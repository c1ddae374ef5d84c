/*
 * Sends the main admin's requests through the shared HttpClient and puts on each one a bearer
 * header taken from the login data that CookieService reads. Get and Post both build their request
 * in Request, so the token is read again for every call.
 */
using System.Net.Http.Headers;
using Newtonsoft.Json;
using ZenreZo.Client.Services.MainAdminServices;

namespace ZenreZo.Client.Services;

/// <summary>
/// The main admin's calls; the bearer is the token of the loginData cookie.
/// </summary>
public class HttpService
{
    private readonly HttpClient _httpClient;
    private readonly CookieService _cookieService;

    public HttpService(HttpClient httpClient, CookieService cookieService)
    {
        _httpClient = httpClient;
        _cookieService = cookieService;
    }

    public async Task<HttpResponseMessage> Get(string url, int timeoutSeconds)
    {
        // The source cancels the send after timeoutSeconds, and the timeout shows up as a
        // cancellation exception. The source is disposed when the method returns.
        using var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds));
        return await _httpClient.SendAsync(await Request(HttpMethod.Get, url), cancel.Token);
    }

    public async Task<HttpResponseMessage> Post<T>(string url, T body)
    {
        var request = await Request(HttpMethod.Post, url);
        request.Content = new StringContent(JsonConvert.SerializeObject(body), System.Text.Encoding.UTF8, "application/json");
        // Post is given no cancellation token, so only the HttpClient's own timeout limits it.
        return await _httpClient.SendAsync(request);
    }

    private async Task<HttpRequestMessage> Request(HttpMethod method, string url)
    {
        var request = new HttpRequestMessage(method, url);
        var login = await _cookieService.GetLoginInfo();
        // With a null or empty token the request goes out without an Authorization header.
        if (!string.IsNullOrEmpty(login.token))
            request.Headers.Authorization = new AuthenticationHeaderValue("bearer", login.token);
        return request;
    }
}
