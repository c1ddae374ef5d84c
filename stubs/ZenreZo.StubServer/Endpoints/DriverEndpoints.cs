/*
 * Maps the driver routes of the caller's park, each run through store.Partner. All three list
 * routes share Filter, which takes the employment counts over the searched set before the
 * self-employment and commitent filters and paging, so those counts ignore both filters. The
 * inactive list keeps drivers with no activity or activity before ActiveUntil. Lock, Fine and
 * ChangeDriverState change every row with the given DriverId. ApiId trims the value and refuses
 * one held by another driver, but an empty value clears the ApiId without that check. Detail works
 * the daily balances backwards from the current balance, newest day first. For example, a balance
 * of 100 after a day whose signed sum is +30 gives that day 100 and the day before 70.
 */
using ZenreZo.Library.Enums;
using ZenreZo.Library.Models.ApiModels.Drivers;
using ZenreZo.Library.Models.ApiModels.Drivers.ApiRequestModels;
using ZenreZo.Library.Models.ApiModels.Drivers.InActiveDriverModel;
using static ZenreZo.StubServer.Store;
using static ZenreZo.StubServer.SelfEmploymentEndpoints;

namespace ZenreZo.StubServer;

/// <summary>
/// The drivers list (in the bot, not in the bot, inactive), a driver's fine, ApiId, lock and
/// Yandex status, and the driver's profile with its transactions and balance periods.
/// </summary>
public static class DriverEndpoints
{
    public static void MapDriverEndpoints(this WebApplication app)
    {
        app.MapPost("api/driver/Drivers", (RequestDriverList request, HttpContext ctx, Store store) => store.Partner(ctx, s =>
            Results.Json(Ok(DriverPage(s.Park.Drivers.Where(d => d.InBot), request)))));

        app.MapPost("api/Driver/DriversNoBot", (RequestDriverList request, HttpContext ctx, Store store) => store.Partner(ctx, s =>
            Results.Json(Ok(DriverPage(s.Park.Drivers.Where(d => !d.InBot), request)))));

        app.MapGet("api/driver/Detail", (int id, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            var driver = s.Park.Drivers.FirstOrDefault(d => d.Id == id);
            return Results.Json(driver == null ? Fail<DriverDetailInfoModel>("Водитель не найден") : Ok(Detail(s.Park, driver)));
        }));

        app.MapPut("api/driver/Lock", (DriverLockRequest request, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            var rows = s.Park.Drivers.Where(d => d.DriverId == request.DriverId).ToList();
            if (rows.Count == 0) return Results.Json(Fail<bool>("Водитель не найден"));
            rows.ForEach(d => d.IsChargeLocked = request.IsChargeLocked);
            return Results.Json(Ok(true));
        }));

        app.MapPut("api/driver/Fine", (DriverFineRequest request, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            if (request.FinePercent < 0 || request.FinePercent > 100)
                return Results.Json(Fail<bool>("Штраф должен быть от 0 до 100 %"));
            var rows = s.Park.Drivers.Where(d => d.DriverId == request.DriverId).ToList();
            if (rows.Count == 0) return Results.Json(Fail<bool>("Водитель не найден"));
            rows.ForEach(d => d.FinePercent = request.FinePercent);
            return Results.Json(Ok(true));
        }));

        app.MapPut("api/driver/ApiId", (DriverApiIdRequest request, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            var driver = s.Park.Drivers.FirstOrDefault(d => d.Id == request.Id);
            if (driver == null) return Results.Json(Fail<bool>("Водитель не найден"));
            var apiId = request.ApiId?.Trim() ?? "";
            if (apiId != "" && s.Park.Drivers.Any(d => d.Id != driver.Id && d.ApiId == apiId))
                return Results.Json(Fail<bool>($"ID {apiId} уже у другого водителя"));
            driver.ApiId = apiId;
            return Results.Json(Ok(true));
        }));

        app.MapPost("api/InactiveDriver/Drivers", (InactiveDriversListRequest request, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            var inactive = s.Park.Drivers.Where(d => d.LastActivity == null || d.LastActivity < request.ActiveUntil);
            var (rows, total, employment) = Filter(inactive, request.Search, request.WithEmployment, request.WithCommitent, request.Skip, request.Take);
            return Results.Json(Ok(new InactiveDriverList
            {
                Drivers = rows.Select(d => new InactiveDriver
                {
                    DriverApiId = d.DriverId, Name = d.Name, CarNumber = d.CarNumber, PhoneNumber = d.Phone,
                    LastTransactionDate = d.LastActivity, Balance = d.Balance, SelfEmployment = d.SelfEmployment,
                    IsCommitent = d.IsCommitent, Status = d.Status, Comment = d.Comment
                }).ToList(),
                Total = total,
                Employment = employment
            }, total));
        }));

        app.MapPut("api/InactiveDriver/ChangeDriverState", (ChangeDriverStateRequest request, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            var rows = s.Park.Drivers.Where(d => d.DriverId == request.Id).ToList();
            if (rows.Count == 0) return Results.Json(Fail<bool>("Водитель не найден"));
            rows.ForEach(d => { d.Status = request.Status; d.Comment = request.Comment ?? ""; });
            return Results.Json(Ok(true));
        }));
    }

    /// <summary>
    /// Search on name, phone, car and PINFL; the employment counts are taken over the searched set,
    /// then the self-employment and commitent filters narrow it before paging.
    /// </summary>
    static (List<DriverRow> Rows, int Total, DriverEmploymentCount Employment) Filter(IEnumerable<DriverRow> drivers,
        string? search, bool? withEmployment, bool withCommitent, int skip, int take)
    {
        var searched = drivers.Where(d => SharedEndpoints.Matches(search, d.Name, d.Phone, d.CarNumber, d.Pinfl)).OrderBy(d => d.Id).ToList();
        var employment = new DriverEmploymentCount
        {
            EmploymentCount = searched.Count(d => IsSelfEmployed(d.SelfEmployment)),
            NoEmploymentCount = searched.Count(d => !IsSelfEmployed(d.SelfEmployment)),
            CommitentCount = searched.Count(d => d.IsCommitent)
        };
        var filtered = searched.Where(d => withEmployment == null || IsSelfEmployed(d.SelfEmployment) == withEmployment)
            .Where(d => !withCommitent || d.IsCommitent).ToList();
        return (filtered.Skip(skip).Take(take).ToList(), filtered.Count, employment);
    }

    static DriverPageInfo DriverPage(IEnumerable<DriverRow> drivers, RequestDriverList request)
    {
        var (rows, total, employment) = Filter(drivers, request.Search, request.WithEmployment, request.WithCommitent, request.Skip, request.Take);
        return new DriverPageInfo
        {
            Drivers = rows.Select((d, i) => new DriverInfoModel
            {
                Id = d.Id, Number = request.Skip + i + 1, DriverId = d.DriverId, ApiId = d.ApiId, Name = d.Name,
                Phone = d.Phone, CarNumber = d.CarNumber, CarModel = d.CarModel, Pinfl = d.Pinfl,
                LastTransactionDate = d.LastActivity, Balance = d.Balance, FinePercent = d.FinePercent,
                OldFinePercent = d.FinePercent, IsChargeLocked = d.IsChargeLocked, SelfEmployment = IsSelfEmployed(d.SelfEmployment),
                IsCommitent = d.IsCommitent
            }).ToList(),
            Total = total,
            Employment = employment
        };
    }

    /// <summary>What a transaction does to the driver's fleet balance.</summary>
    static decimal Signed(TransactionRow t) => t.Type switch
    {
        TransactionType.Payment or TransactionType.ManualPayment or TransactionType.Income or TransactionType.ReturedCharge => t.YandexAmount,
        TransactionType.ByYandexCanceled => 0,
        _ => -t.YandexAmount
    };

    /// <summary>
    /// The driver with the transactions, newest first, and one balance period per day that had any:
    /// the balance at the end of the day is worked back from the current balance.
    /// </summary>
    static DriverDetailInfoModel Detail(Park park, DriverRow driver)
    {
        var transactions = park.Transactions.Where(t => t.DriverId == driver.DriverId).OrderByDescending(t => t.Date).ToList();
        var balance = driver.Balance;
        var periods = new List<BalanceInfo>();
        foreach (var day in transactions.GroupBy(t => t.Date.Date))
        {
            periods.Add(new BalanceInfo
            {
                DateFrom = day.Key,
                DateTo = day.Key.AddDays(1).AddSeconds(-1),
                Balance = balance,
                Access = balance,
                Filled = day.Where(t => Signed(t) > 0).Sum(t => t.YandexAmount),
                Charged = day.Sum(t => t.Commission)
            });
            balance -= day.Sum(Signed);
        }
        return new DriverDetailInfoModel
        {
            DriverId = driver.DriverId,
            Name = driver.Name,
            Phone = driver.Phone,
            CarNumber = driver.CarNumber,
            Balance = driver.Balance,
            Transactions = transactions.Select(t => new TransactionInfo { Date = t.Date, Amount = t.YandexAmount, Type = t.Type }).ToList(),
            BalanceInfos = periods
        };
    }
}
