/*
 * Handles login, logout and the "is anyone signed in" check on top of the injected
 * AuthenticationStateProvider. Every method casts that provider to AuthStateProvider, so the
 * registered provider must be of that type or the cast throws InvalidCastException. Login gets a
 * token from AppApiService, stores the token and its expiry in local storage, then passes the
 * token to the provider. Logout clears both storage entries and the cookie login data, then
 * notifies the provider.
 */
using System.Net.Http.Json;

using Microsoft.AspNetCore.Components.Authorization;

using ZenreZo.Client.Authentication;
using ZenreZo.Client.Services.AppApi;
using ZenreZo.Client.Services.MainAdminServices;
using ZenreZo.Library.Models.ApiModels.BaseModel;
using ZenreZo.Library.Models.Authentication;

namespace ZenreZo.Client.Authentication;

public class AuthenticationService : IAuthenticationService
{
    private readonly AuthenticationStateProvider AUTHStateProvider;

    private readonly AppApiService apiService;

    private readonly Services.LocalStorageService localStorage;

    private readonly CookieService cookieService;

    public AuthenticationService(AuthenticationStateProvider AUTHStateProvider, Services.LocalStorageService localStorage, AppApiService apiService, CookieService cookieService)
    {
        this.AUTHStateProvider = AUTHStateProvider;
        this.localStorage = localStorage;
        this.apiService = apiService;
        this.cookieService = cookieService;
    }

    public async Task<bool> IsAuthorized()
    {
        AuthenticationState authstate = await ((AuthStateProvider)AUTHStateProvider).GetAuthenticationStateAsync();
        Console.WriteLine($"Claim count: {authstate.User.Claims.Count()}");
        // Any claim at all counts as authorized, and an anonymous principal with no claims gives
        // false.
        return authstate.User.Claims.Count() > 0;
    }

    public async Task<AuthenticatedUserModel> Login(AuthenticationUserModel userForAuthentication)
    {
        BaseResponse<AuthenticatedUserModel> result = await apiService.GetToken(userForAuthentication);
        // On a failed response or empty Data nothing is stored and the provider is not notified.
        // result.Data is still returned, so the caller may receive null.
        if (result.IsSuccess && result.Data != null)
        {
            await localStorage.SetToken(result.Data.token);
            await localStorage.SetTokenExpireDate(result.Data.expiry);
            ((AuthStateProvider)AUTHStateProvider).NotifyUserAuthentication(result.Data.token);
            Console.WriteLine("NotifyUserAuthentication");
        }
        return result.Data;
    }

    public async Task Logout()
    {
        await localStorage.RemoveTokenExpireDate();
        await localStorage.RemoveToken();
        await cookieService.DeleteLoginData();
        ((AuthStateProvider)AUTHStateProvider).NotifyUserLogout();
    }
}
