/*
 * Starts the WebAssembly client: it creates the host builder, mounts App into the #app element and
 * HeadOutlet after the head element, registers an HttpClient and the client's services, and then
 * builds and runs the host. AddClientServices is the one place where the injected services are
 * registered, so every caller of it gets the same set. Every service is scoped, and in Blazor
 * WebAssembly a scope lasts as long as the app, so each service acts as one shared instance per
 * browser tab.
 */
using AntDesign;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using ZenreZo.Client;
using ZenreZo.Client.Authentication;
using ZenreZo.Client.Services;
using ZenreZo.Client.Services.AlvilorAdmin;
using ZenreZo.Client.Services.AppApi;
using ZenreZo.Client.Services.AppApi.DriverApi;
using ZenreZo.Client.Services.AppApi.PartnerApi;
using ZenreZo.Client.Services.AppApi.TermsApi;
using ZenreZo.Client.Services.AppApi.TransactionApi;
using ZenreZo.Client.Services.AppApi.UserApi;
using ZenreZo.Client.Services.FleetApi;
using ZenreZo.Client.Services.MainAdminServices;
using ZenreZo.Client.Services.MainAdminServices.ApiServices;
using ZenreZo.Client.Services.MainAdminServices.Auth;
using ZenreZo.Client.Services.SelfEmploymentApi;
using ZenreZo.Client.Services.TalnorenApi;
using ZenreZo.Client.Utils;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");

// Relative request paths resolve against the app's own origin and path base, because the client's
// base address is the host's base address.
builder.Services.AddScoped(sp => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });
builder.Services.AddClientServices();

// Build must come after every registration, because services added after it are not seen by the
// running host.
await builder.Build().RunAsync();

namespace ZenreZo.Client
{
    public static class ClientServices
    {
        /// <summary>
        /// Every service the pages inject; the tests register the app the same way.
        /// </summary>
        public static IServiceCollection AddClientServices(this IServiceCollection services)
        {
            // Registers the UI library's services, browser local storage access and the core
            // authorization services that AuthorizeView and the Authorize attribute rely on.
            services.AddAntDesign();
            services.AddBlazoredLocalStorage();
            services.AddAuthorizationCore();

            services.AddScoped<AuthStateProvider>();
            // AuthenticationStateProvider resolves to the scope's one AuthStateProvider, so code
            // that injects either type sees the same authentication state. Registering the type a
            // second time would create two separate providers.
            services.AddScoped<AuthenticationStateProvider>(sp => sp.GetRequiredService<AuthStateProvider>());
            services.AddScoped<IAuthenticationService, AuthenticationService>();
            services.AddScoped<AdminAuthenticationService>();
            services.AddScoped<CookieService>();
            services.AddScoped<LocalStorageService>();
            services.AddScoped<ApiService>();
            services.AddScoped<HttpService>();
            services.AddScoped<AppApiService>();
            services.AddScoped<TermsService>();
            services.AddScoped<TalnorenApiService>();
            services.AddScoped<PartnerApiService>();
            services.AddScoped<TransactionCategoryApiService>();
            services.AddScoped<FleetApiService>();
            services.AddScoped<UserApiService>();
            services.AddScoped<TransactionApiService>();
            services.AddScoped<BankTransactionApiService>();
            services.AddScoped<CardApiService>();
            services.AddScoped<ChargeApiService>();
            services.AddScoped<ContactApiService>();
            services.AddScoped<DriverApiService>();
            services.AddScoped<DriverExceptionalService>();
            services.AddScoped<DriverPinflService>();
            services.AddScoped<DriverSelfService>();
            services.AddScoped<InactiveDriverService>();
            services.AddScoped<SalaryApiService>();
            services.AddScoped<SelfEmploymentApiService>();
            services.AddScoped<TelegramService>();
            services.AddScoped<SettingService>();
            services.AddScoped<StatsService>();
            services.AddScoped<TaxiParkService>();
            services.AddScoped<NoticeHelper>();
            services.AddScoped<CurrentUserHelper>();
            services.AddScoped<CopyService>();
            services.AddScoped<DownloadFile>();
            return services;
        }
    }
}
