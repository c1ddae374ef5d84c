using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using ZenreZo.Client;
using ZenreZo.StubServer;

namespace ZenreZo.Tests;

/// <summary>
/// The client as Program.cs wires it, in bUnit, with its HttpClient pointed at a fresh stand-in
/// server running in the test process, and a browser whose local storage and cookies are kept in
/// memory.
/// </summary>
public sealed class TestApp : BunitContext
{
    public WebApplicationFactory<Store> Server { get; } = new();
    public FakeBrowser Browser { get; } = new();
    public Store Store => Server.Services.GetRequiredService<Store>();

    static TestApp() => DefaultWaitTimeout = TimeSpan.FromSeconds(15);

    public TestApp(string host = "park1.localhost")
    {
        var baseUri = $"http://{host}/";
        foreach (var placeholder in Services.Where(d => d.ImplementationType?.Name.StartsWith("Placeholder") == true).ToList())
            Services.Remove(placeholder);
        Services.AddClientServices();
        var http = Server.CreateDefaultClient(new Uri(baseUri));
        Services.AddScoped(_ => http);
        Services.AddSingleton<IJSRuntime>(Browser);
        // The WebAssembly host registers its configuration (wwwroot/appsettings.json) itself.
        Services.AddSingleton<IConfiguration>(new ConfigurationBuilder().Build());
        Services.AddSingleton<NavigationManager>(new TestNavigation(baseUri));
    }

    public NavigationManager Navigation => Services.GetRequiredService<NavigationManager>();

    /// <summary>A date as the seed writes it, moved as the stand-in moved the seed when it loaded.</summary>
    public DateTime Seeded(int year, int month, int day) => new DateTime(year, month, day).AddMonths(Store.SeedMonths);

    /// <summary>Signs in through the first commit's AuthenticationService, as the login page does.</summary>
    public async Task SignIn(string login = "director", string password = "director123")
    {
        var auth = Services.GetRequiredService<Client.Authentication.IAuthenticationService>();
        var result = await auth.Login(new Library.Models.Authentication.AuthenticationUserModel { Login = login, Password = password, Domain = new Uri(Navigation.BaseUri).Host.Split('.')[0] });
        Assert.False(string.IsNullOrEmpty(result?.token));
    }

    /// <summary>
    /// Types as a user does, once the page shows the input: the browser fires input (AntDesign
    /// inputs keep the text on it), then change.
    /// </summary>
    public static void Type<T>(IRenderedComponent<T> cut, Func<IElement> input, string value) where T : IComponent
    {
        Fire(cut, input, e => { if (e.HasAttribute("blazor:oninput")) e.Input(value); });
        Fire(cut, input, e => e.Change(value));
    }

    public static void Type<T>(IRenderedComponent<T> cut, string selector, string value) where T : IComponent =>
        Type(cut, () => cut.Find(selector), value);

    /// <summary>Clicks the element once the page shows it.</summary>
    public static void Click<T>(IRenderedComponent<T> cut, Func<IElement> element) where T : IComponent =>
        Fire(cut, element, e => e.Click());

    public static void Click<T>(IRenderedComponent<T> cut, string selector) where T : IComponent =>
        Click(cut, () => cut.Find(selector));

    /// <summary>
    /// Finds the element and fires its event in one step on the renderer's thread, so no render of a
    /// pending load comes between finding the handler and calling it.
    /// </summary>
    public static void Fire<T>(IRenderedComponent<T> cut, Func<IElement> element, Action<IElement> fire) where T : IComponent
    {
        cut.WaitForAssertion(() => element());
        cut.InvokeAsync(() => fire(element())).GetAwaiter().GetResult();
    }

    /// <summary>
    /// Disposes the app on the renderer's thread, so an answer that comes at a test's end renders
    /// before or after the disposal, not during it.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (!disposing) { base.Dispose(false); return; }
        Renderer.Dispatcher.InvokeAsync(() => base.Dispose(true)).GetAwaiter().GetResult();
        Server.Dispose();
    }
}

public class TestNavigation : NavigationManager
{
    public TestNavigation(string baseUri) => Initialize(baseUri, baseUri);

    protected override void NavigateToCore(string uri, NavigationOptions options)
    {
        Uri = ToAbsoluteUri(uri).ToString();
        NotifyLocationChanged(false);
    }
}

/// <summary>
/// Answers the page's JS calls: local storage and the cookie functions of index.html; every other
/// call (AntDesign's) gets a default value.
/// </summary>
public class FakeBrowser : IJSRuntime
{
    public Dictionary<string, string> LocalStorage { get; } = new();
    public Dictionary<string, string> Cookies { get; } = new();
    public List<(string Name, object?[] Args)> Calls { get; } = new();

    public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object?[]? args) => InvokeAsync<TValue>(identifier, CancellationToken.None, args);

    public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object?[]? args)
    {
        args ??= Array.Empty<object?>();
        Calls.Add((identifier, args));
        object? result = identifier switch
        {
            "localStorage.getItem" => LocalStorage.GetValueOrDefault((string)args[0]!),
            "localStorage.setItem" => LocalStorage[(string)args[0]!] = (string)args[1]!,
            "localStorage.removeItem" => LocalStorage.Remove((string)args[0]!),
            "localStorage.hasOwnProperty" => LocalStorage.ContainsKey((string)args[0]!),
            "getCookie" => Cookies.GetValueOrDefault((string)args[0]!) ?? "",
            "setCookie" or "setCookieWithExpirationDateTime" => Cookies[(string)args[0]!] = (string)args[1]!,
            "deleteCookie" => Cookies.Remove((string)args[0]!),
            _ => null
        };
        if (result is TValue value) return new ValueTask<TValue>(value);
        // AntDesign reads objects (element sizes, a colour palette and the like) back from its own calls.
        object? fallback = typeof(TValue) == typeof(string) ? "" : typeof(TValue) == typeof(string[]) ? Enumerable.Repeat("#fce000", 10).ToArray() : typeof(TValue).IsClass && typeof(TValue).GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance<TValue>() : default(TValue);
        return new ValueTask<TValue>((TValue)fallback!);
    }
}
