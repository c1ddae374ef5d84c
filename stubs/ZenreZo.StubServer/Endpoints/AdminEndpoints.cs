/*
 * Maps the main admin's park and settings routes onto the in-memory Store. Every handler runs
 * through Admin, which locks the store and answers 401 unless the caller resolves to an admin. The
 * park routes first look the park up with FindPark. Refusals come back as an admin envelope with
 * Success false, except a missing park in GetToken, which gets a plain-text 404.
 */
using System.Security.Claims;
using System.Text.RegularExpressions;
using ZenreZo.Library.Enums;
using ZenreZo.Library.Models.ApiModels.Config;
using ZenreZo.Library.Models.ApiModels.MainAdmin.AuthModels;
using ZenreZo.Library.Models.ApiModels.MainAdmin.Base;
using ZenreZo.Library.Models.ApiModels.MainAdmin.Settings;
using ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks;
using ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks.NewFolder;
using ZenreZo.Library.Models.ApiModels.Partners;
using ZenreZo.Library.Models.ApiModels.SelectModels;

namespace ZenreZo.StubServer;

/// <summary>
/// The main admin's parks (list, status, delete, balance history, turnover, a park's token) and
/// the add-park wizard's settings calls. The caller is a signed-in main admin (a token without a
/// park); answers use the admin envelope.
/// </summary>
public static class AdminEndpoints
{
    public static void MapAdminEndpoints(this WebApplication app)
    {
        app.MapPost("/api/TaxiParks/List", (GetTaxiParksRequest request, HttpContext ctx, Store store) => Admin(ctx, store, _ =>
        {
            var parks = store.Parks.Where(p => SharedEndpoints.Matches(request.query, p.Name, p.Domain)
                && (request.Status == null || request.Status == TaxiParkStatus.All || (request.Status == TaxiParkStatus.Active) == p.IsActive)
                && (request.OnlyTaxi == null || (p.Type == TaxiParkType.Taxi) == request.OnlyTaxi))
                .OrderByDescending(p => p.AddedDate).ToList();
            return Results.Json(AdminOk(new GetTaxiParkModel
            {
                Count = parks.Count,
                Counts = new ParkCounts
                {
                    Total = store.Parks.Count,
                    Active = store.Parks.Count(p => p.IsActive),
                    Taxi = store.Parks.Count(p => p.Type == TaxiParkType.Taxi)
                },
                TaxiParks = parks.Skip(request.skip).Take(request.take > 0 ? request.take : 10).Select(ListItem).ToList()
            }));
        }));

        app.MapGet("/api/TaxiParks/Delete", (Guid id, HttpContext ctx, Store store) => Admin(ctx, store, admin =>
        {
            if (admin.Role != "SuperAdmin")
                return Results.Json(AdminFail<bool>("Удалять таксопарки может только супер-администратор"));
            var park = store.Parks.FirstOrDefault(p => p.Id == id);
            if (park == null)
                return Results.Json(AdminFail<bool>("Таксопарк не найден"));
            store.Parks.Remove(park);
            return Results.Json(AdminOk(true));
        }));

        app.MapPost("/api/TaxiParks/ChangeStatus", (DisableEnableTaxiPark request, HttpContext ctx, Store store) => Admin(ctx, store, _ =>
        {
            var park = store.Parks.FirstOrDefault(p => p.Id == request.Id);
            if (park == null)
                return Results.Json(AdminFail<bool>("Таксопарк не найден"));
            park.IsActive = request.Activeate;
            return Results.Json(AdminOk(true));
        }));

        app.MapPost("/api/TaxiParks/Create", (TaxiParkCreateModal request, HttpContext ctx, Store store) => Admin(ctx, store, _ =>
        {
            var name = request.Name?.Trim() ?? "";
            var domain = request.Domain?.Trim().ToLowerInvariant() ?? "";
            if (name == "" || domain == "")
                return Results.Json(AdminFail<CreateTaxiParkApiResponse>("Название и домен обязательны"));
            if (!Regex.IsMatch(domain, "^[a-z0-9-]+$") || domain is "admin" or "offer")
                return Results.Json(AdminFail<CreateTaxiParkApiResponse>($"Недопустимое доменное имя: {domain}"));
            if (store.FindPark(name) != null || store.FindPark(domain) != null)
                return Results.Json(AdminFail<CreateTaxiParkApiResponse>("Таксопарк с таким названием или доменом уже существует"));
            var park = new Park
            {
                Name = name,
                Domain = domain,
                Type = request.Type,
                Phone = request.Phone ?? "",
                AddedDate = DateTime.Now,
                ConfigStep = TaxiParkConfigStep.Normal,
                Config = new AppConfig { ConnectionString = request.ConnectionString ?? "" },
                Partner = new PartnerInfoModel { Id = store.Parks.Select(p => p.Partner.Id).DefaultIfEmpty().Max() + 1, Name = name }
            };
            store.Parks.Add(park);
            return Results.Json(AdminOk(new CreateTaxiParkApiResponse(park.Id)));
        }));

        app.MapGet("/api/TaxiParks/GetToken", (string name, HttpContext ctx, Store store) => Admin(ctx, store, admin =>
        {
            var park = store.FindPark(name);
            if (park == null)
                return Results.Text("Таксопарк не найден", statusCode: 404);
            var expiry = DateTime.Now.AddHours(2);
            return Results.Json(new LoginResponse
            {
                token = store.IssueToken(admin.UserName, Store.PartnerRoles, expiry, park),
                role = admin.Role,
                expiryDate = expiry
            });
        }));

        app.MapGet("/api/TaxiParks/BalanceHistory", (Guid id, HttpContext ctx, Store store) => Admin(ctx, store, _ =>
        {
            var park = store.Parks.FirstOrDefault(p => p.Id == id);
            if (park == null)
                return Results.Json(AdminFail<List<TalnoRenWalletHistory>>("Таксопарк не найден"));
            // Newest first; the balance after each entry is the current balance less the later entries.
            var balance = (decimal)park.Balance;
            var history = new List<TalnoRenWalletHistory>();
            foreach (var (wallet, index) in park.Wallets.Select((w, i) => (w, i)).OrderByDescending(x => x.w.Date))
            {
                history.Add(new TalnoRenWalletHistory
                {
                    id = $"{park.Domain}-{index + 1}",
                    amount = wallet.AmountValue * 100,
                    type = wallet.AmountValue >= 0 ? "fill" : "charge",
                    balance = (double)(balance * 100),
                    note = wallet.Note,
                    added_on = wallet.Date,
                    payment = new Payment { total_amount = wallet.AmountValue, status = TransactionStatus.Succese }
                });
                balance -= wallet.AmountValue;
            }
            return Results.Json(AdminOk(history));
        }));

        app.MapGet("/api/TaxiParks/DriverTransactions", (Guid id, DateTime? start, DateTime? end, HttpContext ctx, Store store) => Admin(ctx, store, _ =>
        {
            var park = store.Parks.FirstOrDefault(p => p.Id == id);
            if (park == null)
                return Results.Json(AdminFail<TaxiParksDriverTransactionsResponse>("Таксопарк не найден"));
            var from = start ?? DateTime.MinValue;
            var to = end?.Date.AddDays(1) ?? DateTime.MaxValue;
            var rows = park.Transactions.Where(t => t.Status == TransactionStatus.Succese && t.Date >= from && t.Date < to).ToList();
            var fills = rows.Where(t => t.Type is TransactionType.Payment or TransactionType.ManualPayment).ToList();
            var charges = rows.Where(t => t.Type is TransactionType.Charge or TransactionType.Charge_web).ToList();
            return Results.Json(AdminOk(new TaxiParksDriverTransactionsResponse
            {
                Year = from.Year,
                Month = from.ToString("MMMM"),
                FillAmount = (double)fills.Sum(t => t.YandexAmount),
                FillCommissionUp = fills.Where(t => t.CommissionType == "up").Sum(t => t.Commission),
                FillCommissionDown = fills.Where(t => t.CommissionType == "down").Sum(t => t.Commission),
                ChargeAmount = (double)charges.Sum(t => t.YandexAmount),
                ChargeCommissionUp = charges.Where(t => t.CommissionType == "up").Sum(t => t.Commission),
                ChargeCommissionDown = charges.Where(t => t.CommissionType == "down").Sum(t => t.Commission)
            }));
        }));

        app.MapGet("/api/Settings/parkState", (string name, HttpContext ctx, Store store) => AdminPark(ctx, store, name, park =>
            Results.Json(AdminOk(new ParkStateResponse
            {
                Domain = park.Domain,
                ConfigStep = park.ConfigStep,
                appSettings = new ApplicationSettingModel
                {
                    Config = park.Config,
                    YandexConfig = new YandexConfig
                    {
                        TransactionCategoryId = park.TransactionCategories.Fill,
                        TransactionChargeCategoryId = park.TransactionCategories.Charge
                    }
                }
            }))));

        app.MapGet("/api/Settings/dbcreated", (string name, HttpContext ctx, Store store) => AdminPark(ctx, store, name, park =>
        {
            if (park.ConfigStep == TaxiParkConfigStep.Normal)
                park.ConfigStep = TaxiParkConfigStep.SettingDb;
            return Results.Json(AdminOk(true));
        }));

        app.MapPost("/api/Settings/configurePark", (AppConfigureRequest request, HttpContext ctx, Store store) => AdminPark(ctx, store, request.ParkName, park =>
        {
            // The database was named when the park was created; this step sets the service.
            park.Config = new AppConfig
            {
                ConnectionString = park.Config.ConnectionString,
                MultySecret = request.Config?.MultySecret ?? "",
                MultyStoreId = request.Config?.MultyStoreId,
                ApplicationId = request.Config?.ApplicationId ?? ""
            };
            // Connected to its fleet, the park sees the fleet's transaction categories.
            if (park.Categories.Count == 0)
                park.Categories = store.Parks.SelectMany(p => p.Categories).GroupBy(c => c.Id)
                    .Select(g => new IdNameModel { Id = g.Key, Name = g.First().Name }).ToList();
            if (park.ConfigStep < TaxiParkConfigStep.SettingService)
                park.ConfigStep = TaxiParkConfigStep.SettingService;
            return Results.Json(AdminOk(true));
        }));

        app.MapPost("/api/Settings/configureTransactions", (TransactionConfigure request, HttpContext ctx, Store store) => AdminPark(ctx, store, request.ParkName, park =>
        {
            var fill = request.YandexConfig?.TransactionCategoryId ?? "";
            var charge = request.YandexConfig?.TransactionChargeCategoryId ?? "";
            if (fill == "" || charge == "" || fill == charge)
                return Results.Json(AdminFail<bool>("Выберите две разные категории"));
            park.TransactionCategories = new() { Fill = fill, Charge = charge };
            park.ConfigStep = TaxiParkConfigStep.Success;
            return Results.Json(AdminOk(true));
        }));

        app.MapGet("/api/Settings/Finish", (string name, HttpContext ctx, Store store) => AdminPark(ctx, store, name, park =>
        {
            if (park.Credentials == null)
            {
                park.Credentials = new FinishParkResponse
                {
                    AdminUserName = park.Domain + "_admin",
                    AdminPassword = Password(),
                    UserUserName = park.Domain + "_user",
                    UserPassword = Password()
                };
                park.Users.Add(new ParkUser { Id = Guid.NewGuid().ToString(), Login = park.Credentials.AdminUserName, Name = "Администратор", Password = park.Credentials.AdminPassword, Roles = Store.PartnerRoles.ToList() });
                park.Users.Add(new ParkUser { Id = Guid.NewGuid().ToString(), Login = park.Credentials.UserUserName, Name = "Пользователь", Password = park.Credentials.UserPassword, Roles = new() { "drivers", "transactions" } });
            }
            // The park's own cabinet: this host with its first label replaced by the park's domain.
            var host = ctx.Request.Host.Value ?? "";
            var dot = host.IndexOf('.');
            park.Credentials.Url = $"{ctx.Request.Scheme}://{park.Domain}{(dot < 0 ? "" : host[dot..])}/";
            return Results.Json(AdminOk(park.Credentials));
        }));
    }

    private static GetTaxiParkItem ListItem(Park p) => new()
    {
        Id = p.Id,
        Name = p.Name,
        Domain = p.Domain,
        Phone = p.Phone,
        Config = p.Config,
        ConnectionString = p.Config.ConnectionString ?? "",
        Balance = p.Balance,
        OverDraft = p.Overdraft,
        Debt = p.Balance < 0 ? -p.Balance : 0,
        LastDebtUpdateDate = p.Wallets.Select(w => w.Date).DefaultIfEmpty(p.AddedDate).Max(),
        AddedDate = p.AddedDate,
        Sender_account = p.Partner.BankData?.CompanyAccountNo ?? "",
        TermsAccepted = p.TermsAccepted,
        IsCommitentSelfEmp = p.Setting.SelfEmploymentAccess,
        ConfigStep = p.ConfigStep,
        IsActive = p.IsActive,
        Status = p.IsActive ? TaxiParkStatus.Active : TaxiParkStatus.InActive,
        Type = p.Type
    };

    private static string Password() => Convert.ToHexString(Guid.NewGuid().ToByteArray())[..10].ToLowerInvariant();

    public static AdminApiBaseResponseModel<T> AdminOk<T>(T data) => new() { Success = true, Data = data };

    public static AdminApiBaseResponseModel<T> AdminFail<T>(string message) =>
        new() { Success = false, Error = new BaseErrorModel { Title = "Ошибка", Message = message } };

    /// <summary>
    /// Runs a main-admin call under the store's lock: the caller must be a seeded admin signed in
    /// with an admin token (one without a park).
    /// </summary>
    public static IResult Admin(HttpContext ctx, Store store, Func<AdminUser, IResult> handler)
    {
        lock (store)
        {
            var admin = store.Admin(store.Caller(ctx));
            return admin == null ? Results.Text("Не авторизован", statusCode: 401) : handler(admin);
        }
    }

    private static IResult AdminPark(HttpContext ctx, Store store, string? name, Func<Park, IResult> handler) => Admin(ctx, store, _ =>
    {
        var park = store.FindPark(name ?? "");
        return park == null ? Results.Json(AdminFail<object>("Таксопарк не найден")) : handler(park);
    });
}

/// <summary>The main admin's view of a park: its setup and the credentials made when it was finished.</summary>
public partial class Park
{
    public DateTime AddedDate { get; set; }
    public string Phone { get; set; } = "";
    public TaxiParkConfigStep ConfigStep { get; set; } = TaxiParkConfigStep.Success;
    public AppConfig Config { get; set; } = new();
    public FinishParkResponse? Credentials { get; set; }
}
