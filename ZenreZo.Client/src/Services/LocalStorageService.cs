/*
 * Reads and writes the token and its expiry date in browser local storage through Blazored's
 * ILocalStorageService.
 */
using Blazored.LocalStorage;

namespace ZenreZo.Client.Services;

/// <summary>
/// The partner token and its expiry in the browser's local storage.
/// </summary>
public class LocalStorageService
{
    private const string TokenKey = "token";
    private const string ExpireKey = "tokenExpireDate";
    private readonly ILocalStorageService _localStorage;

    public LocalStorageService(ILocalStorageService localStorage)
    {
        _localStorage = localStorage;
    }

    /// <summary>
    /// A missing token reads as an empty string, never as null.
    /// </summary>
    public async Task<string> GetToken() => await _localStorage.GetItemAsync<string>(TokenKey) ?? "";

    public async Task SetToken(string token) => await _localStorage.SetItemAsync(TokenKey, token);

    public async Task RemoveToken() => await _localStorage.RemoveItemAsync(TokenKey);

    /// <summary>
    /// Without the key the date is DateTime.MinValue. That is earlier than any real time, so
    /// comparing it with the current time always finds it past.
    /// </summary>
    public async Task<DateTime> GetTokenExpireDate() =>
        await _localStorage.ContainKeyAsync(ExpireKey) ? await _localStorage.GetItemAsync<DateTime>(ExpireKey) : DateTime.MinValue;

    public async Task SetTokenExpireDate(DateTime date) => await _localStorage.SetItemAsync(ExpireKey, date);

    public async Task RemoveTokenExpireDate() => await _localStorage.RemoveItemAsync(ExpireKey);
}
