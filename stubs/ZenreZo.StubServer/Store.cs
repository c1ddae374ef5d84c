using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.IdentityModel.Tokens;
using ZenreZo.Library.Enums;
using ZenreZo.Library.Models.ApiModels;
using ZenreZo.Library.Models.ApiModels.BaseModel;
using ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks;
using ZenreZo.Library.Models.ApiModels.Transactions;

namespace ZenreZo.StubServer;

/// <summary>
/// Everything the stand-in knows, loaded from the seed file and kept in memory.
/// </summary>
public partial class Store
{
    public const string ParkClaim = "park";
    public const string UserIdClaim = "uid";

    /// <summary>The role keys of the partner pages; the main admin holds them all.</summary>
    public static readonly string[] PartnerRoles =
    {
        "admin", "drivers", "driverProfile", "transactions", "viewDepositBalance", "transactionExport",
        "setting_info", "setting_user", "setting_contact", "setting_pinfl", "chargeFromDriverDeposit",
        "fill_deposite", "refund_delivery", "salary", "debit_history", "self_employment", "push_sender"
    };

    public List<AdminUser> Admins { get; set; } = new();
    public List<Park> Parks { get; set; } = new();

    private SymmetricSecurityKey _key = null!;

    /// <summary>By how many months the seeded dates were moved when the seed was loaded.</summary>
    public int SeedMonths { get; private set; }

    /// <summary>
    /// Loads the seed with its dates moved by the months between its SeedDate and today, so that the
    /// pages' default months (this month, last month) show on any day what they showed when the seed
    /// was written.
    /// </summary>
    public static Store Load(string seedFile, string jwtKey)
    {
        var seed = JsonNode.Parse(File.ReadAllText(seedFile))!;
        var (written, today) = (seed["SeedDate"]!.GetValue<DateTime>(), DateTime.Today);
        var months = (today.Year - written.Year) * 12 + today.Month - written.Month;
        Move(seed, months);
        var store = seed.Deserialize<Store>(new JsonSerializerOptions { PropertyNameCaseInsensitive = true })!;
        store.SeedMonths = months;
        store._key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(jwtKey));
        return store;
    }

    /// <summary>Moves every date below the node; a card's expiry is no event and no page compares it with today.</summary>
    private static void Move(JsonNode? node, int months)
    {
        if (node is JsonArray array)
            foreach (var item in array)
                Move(item, months);
        else if (node is JsonObject obj)
            foreach (var (key, value) in obj.ToList())
            {
                if (value is JsonValue v && v.TryGetValue(out DateTime date))
                    obj[key] = date.AddMonths(months);
                else if (key is not ("Cards" or "CardRegistry"))
                    Move(value, months);
            }
    }

    public Park? FindPark(string nameOrDomain) =>
        Parks.FirstOrDefault(p => string.Equals(p.Domain, nameOrDomain, StringComparison.OrdinalIgnoreCase)
                               || string.Equals(p.Name, nameOrDomain, StringComparison.OrdinalIgnoreCase));

    public string IssueToken(string name, IEnumerable<string> roles, DateTime expires, Park? park = null, string? userId = null)
    {
        var claims = new List<Claim> { new(ClaimTypes.Name, name) };
        claims.AddRange(roles.Select(r => new Claim(ClaimTypes.Role, r)));
        if (park != null) claims.Add(new Claim(ParkClaim, park.Domain));
        if (userId != null) claims.Add(new Claim(UserIdClaim, userId));
        var token = new JwtSecurityToken(claims: claims, expires: expires,
            signingCredentials: new SigningCredentials(_key, SecurityAlgorithms.HmacSha256));
        return new JwtSecurityTokenHandler().WriteToken(token);
    }

    /// <summary>The signed-in caller of a request, or null for a missing, forged or expired token.</summary>
    public ClaimsPrincipal? Caller(HttpContext ctx)
    {
        var header = ctx.Request.Headers.Authorization.ToString();
        return header.StartsWith("bearer ", StringComparison.OrdinalIgnoreCase) ? Caller(header[7..].Trim()) : null;
    }

    /// <summary>The caller of a raw token (the bearer, or the token of the admin's loginData cookie).</summary>
    public ClaimsPrincipal? Caller(string token)
    {
        if (string.IsNullOrEmpty(token)) return null;
        try
        {
            var handler = new JwtSecurityTokenHandler { MapInboundClaims = false };
            return handler.ValidateToken(token, new TokenValidationParameters
            {
                ValidateIssuer = false,
                ValidateAudience = false,
                IssuerSigningKey = _key,
                ClockSkew = TimeSpan.Zero
            }, out _);
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>The seeded main admin a caller is signed in as (an admin token carries no park), or null.</summary>
    public AdminUser? Admin(ClaimsPrincipal? caller) =>
        caller == null || caller.FindFirst(ParkClaim) != null ? null
            : Admins.FirstOrDefault(a => a.UserName == caller.FindFirst(ClaimTypes.Name)?.Value);

    /// <summary>The park session of a partner token (a park user's, or the main admin's park token).</summary>
    public Session? PartnerSession(HttpContext ctx)
    {
        var caller = Caller(ctx);
        var park = Parks.FirstOrDefault(p => p.Domain == caller?.FindFirst(ParkClaim)?.Value);
        if (caller == null || park == null) return null;
        var userId = caller.FindFirst(UserIdClaim)?.Value;
        if (userId != null && park.Users.All(u => u.Id != userId)) return null;
        return new Session(park, caller.FindFirst(ClaimTypes.Name)?.Value ?? "", userId,
            caller.FindAll(ClaimTypes.Role).Select(c => c.Value).ToList());
    }

    /// <summary>
    /// Runs a partner call for the token's park under the store's lock; no valid token answers IsSuccess=false
    /// with the envelope the client reads.
    /// </summary>
    public IResult Partner(HttpContext ctx, Func<Session, IResult> handler)
    {
        lock (this)
        {
            var session = PartnerSession(ctx);
            return session == null ? Results.Json(Fail<object>("Не авторизован")) : handler(session);
        }
    }

    public static BaseResponse<T> Ok<T>(T data, int total = 0) => new() { IsSuccess = true, Data = data, Total = total };

    public static BaseResponse<T> Fail<T>(string message) => new() { IsSuccess = false, Message = message };
}

public record Session(Park Park, string Name, string? UserId, List<string> Roles);

public class AdminUser
{
    public string UserName { get; set; } = "";
    public string Password { get; set; } = "";
    public string Role { get; set; } = "";
}

public class ParkUser
{
    public string Id { get; set; } = "";
    public string Login { get; set; } = "";
    public string Name { get; set; } = "";
    public string Password { get; set; } = "";
    public string Phone { get; set; } = "";
    public bool SmsConfirm { get; set; }
    public string? SmsCode { get; set; }
    public List<string> Roles { get; set; } = new();
}

/// <summary>
/// One taxi park and all of its partner data; each area of the API adds its part.
/// </summary>
public partial class Park
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Name { get; set; } = "";
    public string Domain { get; set; } = "";
    public bool IsActive { get; set; } = true;
    public TaxiParkType Type { get; set; } = TaxiParkType.Taxi;
    public long Balance { get; set; }
    public long Overdraft { get; set; }
    public bool ForEats { get; set; }
    /// <summary>True once the park has signed the terms of use.</summary>
    public bool TermsAccepted { get; set; }
    /// <summary>The monthly unit prices of a self-employed and of a commitent driver.</summary>
    public int SelfEmploymentPrice { get; set; }
    public int CommitentPrice { get; set; }
    public UserData.SettingData Setting { get; set; } = new();
    public UserData.TalnorenTransactionCategories TransactionCategories { get; set; } = new();
    public List<ParkUser> Users { get; set; } = new();
    public List<WalletModel> Wallets { get; set; } = new();
    public List<DriverRow> Drivers { get; set; } = new();
    public List<TransactionRow> Transactions { get; set; } = new();
}

/// <summary>
/// A driver of the park's fleet; <see cref="InBot"/> tells whether the driver uses the park's bot.
/// </summary>
public class DriverRow
{
    public int Id { get; set; }
    public string DriverId { get; set; } = "";
    public string ApiId { get; set; } = "";
    public string Name { get; set; } = "";
    public string Phone { get; set; } = "";
    public string CarNumber { get; set; } = "";
    public string CarModel { get; set; } = "";
    public string CarColor { get; set; } = "";
    public string Pinfl { get; set; } = "";
    public decimal Balance { get; set; }
    public int FinePercent { get; set; }
    public bool IsChargeLocked { get; set; }
    public bool InBot { get; set; }
    public SelfEmploymentStep SelfEmployment { get; set; }
    public bool IsCommitent { get; set; }
    public DateTime? LastActivity { get; set; }
    public YandexDriverStatus Status { get; set; }
    public string Comment { get; set; } = "";
}

/// <summary>
/// A money movement of a driver; the fleet's view of it is (Date, Category, YandexAmount, Description).
/// </summary>
public class TransactionRow
{
    public int Id { get; set; }
    public DateTime Date { get; set; }
    public string DriverId { get; set; } = "";
    public TransactionType Type { get; set; }
    public TransactionStatus Status { get; set; }
    public decimal YandexAmount { get; set; }
    public decimal TalnorenAmount { get; set; }
    public decimal Commission { get; set; }
    public string CommissionType { get; set; } = "";
    public string InvoiceId { get; set; } = "";
    public string Category { get; set; } = "";
    public string Description { get; set; } = "";
}
