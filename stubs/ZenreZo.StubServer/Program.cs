// A stand-in for the program's missing server, written from the client's calls. It serves the
// Blazor client and the API the client calls on one origin, keeps every park's data in memory
// (seeded from seed.json at start), and signs its own JWTs. Payment, bank, tax-registry, SMS,
// Telegram and self-employment back ends are not rebuilt: their state lives in the store.
using System.Text.Json;
using System.Text.Json.Serialization;
using ZenreZo.StubServer;

var builder = WebApplication.CreateBuilder(args);
builder.Services.ConfigureHttpJsonOptions(o =>
{
    o.SerializerOptions.PropertyNamingPolicy = null;
    o.SerializerOptions.NumberHandling = JsonNumberHandling.AllowReadingFromString;
});
builder.Services.AddSingleton(sp => Store.Load(
    Path.Combine(AppContext.BaseDirectory, builder.Configuration["SeedFile"] ?? "seed.json"),
    builder.Configuration["Jwt:Key"]!));

var app = builder.Build();

if (app.Environment.IsDevelopment())
    app.UseWebAssemblyDebugging();

app.MapCoreEndpoints();
app.MapTelegramTermsEndpoints();
app.MapPayoutEndpoints();
app.MapStatsEndpoints();
app.MapSelfEmploymentEndpoints();
app.MapDriverEndpoints();
app.MapMoneyEndpoints();
app.MapAdminEndpoints();
app.MapSettingEndpoints();
app.MapSharedEndpoints();

app.MapStaticAssets();
app.MapFallbackToFile("index.html");

app.Run();
