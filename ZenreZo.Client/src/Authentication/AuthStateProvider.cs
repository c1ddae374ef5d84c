/*
 * Supplies the Blazor authentication state by taking a token from the cookie login info or from
 * local storage, depending on the subdomain of the HttpClient base address. A usable token becomes
 * the bearer header on the shared HttpClient, and its claims, parsed by JwtParser, form the user
 * principal. Otherwise the one cached anonymous state is returned. NotifyUserAuthentication and
 * NotifyUserLogout push a new state to subscribers without reading storage. Each state query also
 * writes the derived subdomain into SentryLogger.domain through getSubDomain.
 */
using Microsoft.AspNetCore.Components.Authorization;
using System.Net.Http.Headers;
using System.Security.Claims;
using ZenreZo.Client.Services.MainAdminServices;

namespace ZenreZo.Client.Authentication;

public class AuthStateProvider : AuthenticationStateProvider
{
    private readonly HttpClient _httpClient;
    private readonly Services.LocalStorageService _localStorage;
    private readonly CookieService _cookieService;

    /// <summary>
    /// Built once in the constructor and reused for every anonymous result; its identity has no
    /// authentication type, so IsAuthenticated is false.
    /// </summary>
    private readonly AuthenticationState _anonymous;

    public AuthStateProvider(HttpClient httpClient, Services.LocalStorageService localStorage,CookieService cookieService)
    {
        this._httpClient = httpClient;
        _localStorage = localStorage;
        _cookieService = cookieService;

        _anonymous = new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity()));
    }

    public override async Task<AuthenticationState> GetAuthenticationStateAsync()
    {
        var token = await _localStorage.GetToken();
        var expireDate= await _localStorage.GetTokenExpireDate();
        var login = await _cookieService.GetLoginInfo();
        // A null client or base address gives an empty string, which getSubDomain returns
        // unchanged.
        var url = _httpClient?.BaseAddress?.ToString() ?? "";
        var subDomain = getSubDomain(url);

        Console.WriteLine("subdomain: "+subDomain);

        // On the admin subdomain only the cookie token counts, and the stored expiry date is
        // ignored; elsewhere the stored token must be non-blank and not yet expired.
        if (subDomain == Resources.StaticKeys.Keys.AdminDomain)
        {
            if(String.IsNullOrEmpty(login.token))
                return _anonymous;
            token = login.token;
        }
        else
        {

            // Compared in local time: an expiry of 10:00 checked at 10:01 returns anonymous.
            if (string.IsNullOrWhiteSpace(token) || expireDate<DateTime.Now)
                return _anonymous;
        }

        // The header is set before the claims are parsed, so it stays on the client even if the
        // method then returns anonymous.
        if (_httpClient != null)
        {
            _httpClient.DefaultRequestHeaders.Authorization
                = new AuthenticationHeaderValue("bearer", token);
        }
        IEnumerable<Claim> claims=null;
        // Any parse error, such as a malformed token, becomes the anonymous state instead of being
        // thrown.
        try
        {
            claims = JwtParser.ParseClaimsFromJwt(token);
        }catch(Exception ex)
        {
            return _anonymous;
        }

        if (claims == null)
        {
            return _anonymous;
        }

        // Giving an authentication type makes the identity count as authenticated.
        return new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity(claims, "jwtAuthType")));

    }

    /// <summary>
    /// Broadcasts the state built from the given token; it neither stores the token nor sets the
    /// request header. If parsing fails, the error is written to the console and no notification is
    /// sent.
    /// </summary>
    public void NotifyUserAuthentication(string token)
    {
        try
        {
            IEnumerable<Claim> claims; 
                claims = JwtParser.ParseClaimsFromJwt(token);

            var user = new ClaimsPrincipal(new ClaimsIdentity(claims, "jwtAuthType"));
            var task = Task.FromResult<AuthenticationState>(new AuthenticationState(user));

            NotifyAuthenticationStateChanged(task);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error NotifyAuthenticationStateChanged: {ex}");
        }
    }

    /// <summary>
    /// Broadcasts the cached anonymous state only; storage, cookies and the request header are left
    /// as they are.
    /// </summary>
    public void NotifyUserLogout()
    {
        var authState = Task.FromResult(_anonymous);
        NotifyAuthenticationStateChanged(authState);
    }
    
    private string getSubDomain(String url)
    {
        url=url.Replace("http://", "").Replace("https://", "");
        if (!string.IsNullOrWhiteSpace(url))
        {
            if (url.Contains("."))
            {
                var items=url.Split('.');
                url = items[0];
            }
        }
        Services.SentryLogger.domain = url;
        return url;
    }
}
