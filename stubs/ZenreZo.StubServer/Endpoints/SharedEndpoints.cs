/*
 * Registers the calls that several screens share, and each one answers from the caller's park
 * through store.Partner; the one exception is the registry lookup, which reads the store-wide
 * Registry. Matches is the search that the other endpoint files also use, and FleetDriver splits a
 * name at its first space into a last name and a first name. The Park and CardRow parts declare
 * the lists these calls read.
 */
using ZenreZo.Library.Models.ApiModels.Cards;
using ZenreZo.Library.Models.ApiModels.Fleets;
using ZenreZo.Library.Models.ApiModels.Partners;
using ZenreZo.Library.Models.ApiModels.SelectModels;
using ZenreZo.Library.Models.ApiModels.TalnorenPartners;
using static ZenreZo.StubServer.Store;

namespace ZenreZo.StubServer;

/// <summary>
/// Calls several areas share: the park's fleet (drivers, their transactions, work rules), the
/// drivers' saved cards, the partner's settings, the transaction categories and the tax registry.
/// </summary>
public static class SharedEndpoints
{
    public static void MapSharedEndpoints(this WebApplication app)
    {
        app.MapGet("api/fleet/DriverCount", (HttpContext ctx, Store store) => store.Partner(ctx, s =>
            Results.Json(Ok(s.Park.Drivers.Count))));

        app.MapGet("api/fleet/Drivers", (string? search, HttpContext ctx, Store store) => store.Partner(ctx, s =>
            Results.Json(Ok(s.Park.Drivers.Where(d => Matches(search, d.Name, d.Phone, d.CarNumber)).Select(FleetDriver).ToList()))));

        app.MapGet("api/fleet/Transactions", (string driverId, DateTime from, DateTime to, HttpContext ctx, Store store) => store.Partner(ctx, s =>
            Results.Json(Ok(s.Park.Transactions.Where(t => t.DriverId == driverId && t.Date >= from && t.Date <= to)
                .OrderByDescending(t => t.Date).Select(FleetTransaction).ToList()))));

        app.MapGet("api/fleet/ListForBank", (DateTime dtFrom, DateTime dtTo, int limit, HttpContext ctx, Store store) => store.Partner(ctx, s =>
            Results.Json(Ok(s.Park.Transactions.Where(t => t.Date >= dtFrom && t.Date <= dtTo)
                .OrderByDescending(t => t.Date).Take(limit).Select(FleetTransaction).ToList()))));

        app.MapGet("api/fleet/WorkRules", (HttpContext ctx, Store store) => store.Partner(ctx, s =>
            Results.Json(Ok(s.Park.WorkRules))));

        app.MapGet("api/card/List", (string driverId, HttpContext ctx, Store store) => store.Partner(ctx, s =>
            Results.Json(Ok(s.Park.Cards.Where(c => c.DriverId == driverId)
                .Select(c => new BankCard { Id = c.Id, Number = c.Number, ExpireDate = c.ExpireDate }).ToList()))));

        app.MapGet("api/partner/Get", (HttpContext ctx, Store store) => store.Partner(ctx, s =>
            Results.Json(Ok(s.Park.Partner))));

        app.MapGet("api/transactionCategory/List", (HttpContext ctx, Store store) => store.Partner(ctx, s =>
            Results.Json(Ok(s.Park.Categories))));

        app.MapGet("api/talnoren/GetBankData", (string tin, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            var row = store.Registry.FirstOrDefault(r => r.tin == tin || r.personalNum == tin);
            // An unknown person (14-digit PINFL) comes back as a row with no name; an unknown company fails.
            if (row == null && tin.Length == 14) row = new BankTinData { name = "" };
            return Results.Json(row == null ? Fail<BankTinData>("Организация с таким ИНН не найдена") : Ok(row));
        }));
    }

    /// <summary>Case-insensitive search over the given fields; an empty search matches all.</summary>
    public static bool Matches(string? search, params string?[] fields) =>
        string.IsNullOrWhiteSpace(search) || fields.Any(f => f?.Contains(search.Trim(), StringComparison.OrdinalIgnoreCase) == true);

    public static DriverInfo FleetDriver(DriverRow d)
    {
        var names = d.Name.Split(' ', 2);
        return new DriverInfo
        {
            DriverId = d.DriverId, FullName = d.Name, LastName = names[0], FirstName = names.Length > 1 ? names[1] : "",
            Phone = d.Phone, CarNumber = d.CarNumber, CarModel = d.CarModel, CarColor = d.CarColor, Pinfl = d.Pinfl, Balance = d.Balance
        };
    }

    public static FleetTransaction FleetTransaction(TransactionRow t) =>
        new() { EventDate = t.Date, category_name = t.Category, amount = t.YandexAmount, description = t.Description };
}

public partial class Park
{
    public PartnerInfoModel Partner { get; set; } = new();
    public List<WorkRule> WorkRules { get; set; } = new();
    public List<IdNameModel> Categories { get; set; } = new();
    public List<CardRow> Cards { get; set; } = new();
}

public class CardRow
{
    public int Id { get; set; }
    public string DriverId { get; set; } = "";
    public string Number { get; set; } = "";
    public DateTime? ExpireDate { get; set; }
}

public partial class Store
{
    /// <summary>The tax registry: companies by TIN and persons by PINFL.</summary>
    public List<BankTinData> Registry { get; set; } = new();
}
