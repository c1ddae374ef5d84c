/*
 * Builds the main admin's statistics from every park in the store. DriversStats counts each
 * matching park's self-employed, cancelled and commitent drivers and then hands the same drivers
 * to Prices. Prices multiplies the month's active counts by the park's unit prices. The monthly
 * report calls Prices once for each calendar month from the start's month to the end's month.
 * Download writes the DriversStats rows into an Excel sheet, and it takes the store lock itself
 * instead of going through Admin.
 */
using System.Globalization;
using System.Text.Json;
using ClosedXML.Excel;
using ZenreZo.Library.Models.ApiModels.Drivers.SelfDriverModels;
using ZenreZo.Library.Models.ApiModels.MainAdmin.AuthModels;
using ZenreZo.Library.Models.ApiModels.MainAdmin.Base;
using ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks;
using static ZenreZo.StubServer.AdminEndpoints;
using static ZenreZo.StubServer.SelfEmploymentEndpoints;

namespace ZenreZo.StubServer;

/// <summary>
/// The main admin's driver statistics: per park, the drivers' self-employment and commitent counts
/// and, for a month, the sums billed at the park's unit prices. A driver counts for a month when
/// his last activity falls in it (the store keeps no other history).
/// </summary>
public static class StatsEndpoints
{
    public static void MapStatsEndpoints(this WebApplication app)
    {
        app.MapPost("/api/Stats/DriversStats", (DriversStatsRequest request, HttpContext ctx, Store store) => Admin(ctx, store, _ =>
        {
            var list = DriversStats(store, request.month.DateTime, request.query, request.onlySelfEmployed);
            return Results.Json(AdminOk(new ListBase<DriversStats> { Total = list.Count, List = list }));
        }));

        app.MapPost("/api/Stats/MonthlyReport", (MonthlyReportRequest request, HttpContext ctx, Store store) => Admin(ctx, store, _ =>
        {
            var parks = store.Parks.Where(p => SharedEndpoints.Matches(request.query, p.Name, p.Domain, p.Partner.BankData.CompanyTin))
                .OrderBy(p => p.Name).ToList();
            var first = new DateTime(request.start.Year, request.start.Month, 1);
            var last = new DateTime(request.end.Year, request.end.Month, 1);
            return Results.Json(AdminOk(new ListBase<ParkSelfEmpMonthLyReport>
            {
                Total = parks.Count,
                List = parks.Skip(request.skip).Take(request.take).Select(p =>
                {
                    var months = new List<SelfEmpMonthLyReport>();
                    for (var month = first; month <= last; month = month.AddMonths(1))
                    {
                        var prices = Prices(p, p.Drivers, month);
                        months.Add(new SelfEmpMonthLyReport
                        {
                            Date = month,
                            SelfEmpCount = prices.SelfCount,
                            CommitentCount = prices.CommitentCount,
                            SelfEmpPrice = p.SelfEmploymentPrice,
                            CommitentPrice = p.CommitentPrice,
                            Amount = prices.totalSum
                        });
                    }
                    return new ParkSelfEmpMonthLyReport
                    {
                        StartDate = first,
                        Name = p.Name,
                        Tin = p.Partner.BankData.CompanyTin,
                        CompanyName = p.Partner.BankData.CompanyName,
                        monthlyReports = months,
                        Total = months.Sum(m => m.Amount)
                    };
                }).ToList()
            }));
        }));

        // An <a href> download: the caller comes from the loginData cookie, not from a bearer.
        app.MapGet("api/Stats/Download", (string date, HttpContext ctx, Store store) =>
        {
            lock (store)
            {
                if (store.Admin(store.Caller(LoginToken(ctx))) == null)
                    return Results.Text("Не авторизован", statusCode: 401);
                if (!DateTime.TryParseExact(date, "ddMMyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var month))
                    return Results.Text("Неверная дата", statusCode: 400);

                using var book = new XLWorkbook();
                var sheet = book.AddWorksheet(month.ToString("MM.yyyy"));
                string[] header = { "Название таксопарка", "ИНН", "Водителей", "Самозанятых", "Комитентов", "Активных",
                    "Зарегистрировано самозанятых", "Сумма", "Активные водители", "Сумма", "Общая сумма" };
                for (var i = 0; i < header.Length; i++)
                    sheet.Cell(1, i + 1).Value = header[i];
                var row = 2;
                foreach (var s in DriversStats(store, month, "", false))
                {
                    sheet.Cell(row, 1).Value = s.TaxiParkName;
                    sheet.Cell(row, 2).Value = s.Tin;
                    sheet.Cell(row, 3).Value = s.Total;
                    sheet.Cell(row, 4).Value = s.SelfEmployedCount;
                    sheet.Cell(row, 5).Value = s.CommitentCount;
                    sheet.Cell(row, 6).Value = s.ActiveCount;
                    sheet.Cell(row, 7).Value = s.Prices.SelfCount;
                    sheet.Cell(row, 8).Value = s.Prices.SelfSum;
                    sheet.Cell(row, 9).Value = s.Prices.CommitentCount;
                    sheet.Cell(row, 10).Value = s.Prices.CommitentSum;
                    sheet.Cell(row, 11).Value = s.Prices.totalSum;
                    row++;
                }
                sheet.Columns().AdjustToContents();
                using var stream = new MemoryStream();
                book.SaveAs(stream);
                return Results.File(stream.ToArray(), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
                    $"stats_{month:MM_yyyy}.xlsx");
            }
        });
    }

    /// <summary>The month's row of every park matching the query.</summary>
    private static List<DriversStats> DriversStats(Store store, DateTime month, string? query, bool onlySelfEmployed) =>
        store.Parks.Where(p => SharedEndpoints.Matches(query, p.Name, p.Domain, p.Partner.BankData.CompanyTin)).Select(p =>
        {
            var drivers = p.Drivers.Where(d => !onlySelfEmployed || IsSelfEmployed(d.SelfEmployment)).ToList();
            var self = drivers.Count(d => IsSelfEmployed(d.SelfEmployment));
            var cancelled = drivers.Count(d => IsCancelled(d.SelfEmployment));
            var commitent = drivers.Count(d => d.IsCommitent);
            return new DriversStats
            {
                Id = p.Id,
                TaxiParkName = p.Name,
                Tin = p.Partner.BankData.CompanyTin,
                Total = drivers.Count,
                SelfEmployedCount = self,
                CommitentCount = commitent,
                ActiveCount = drivers.Count(d => InMonth(d.LastActivity, month)),
                EmploymentCount = new EmploymentCountData
                {
                    Employment = self,
                    NotEmploymentCancel = cancelled,
                    NotEmploymentNone = drivers.Count - self - cancelled,
                    Commitent = commitent,
                    NotCommitent = drivers.Count - commitent
                },
                Prices = Prices(p, drivers, month)
            };
        }).ToList();

    /// <summary>The month's self-employed and commitent drivers at the park's unit prices.</summary>
    private static SelfCommitentPriceResponse Prices(Park park, IEnumerable<DriverRow> drivers, DateTime month)
    {
        var active = drivers.Where(d => InMonth(d.LastActivity, month)).ToList();
        var prices = new SelfCommitentPriceResponse
        {
            SelfCount = active.Count(d => IsSelfEmployed(d.SelfEmployment)),
            CommitentCount = active.Count(d => d.IsCommitent)
        };
        prices.SelfSum = prices.SelfCount * park.SelfEmploymentPrice;
        prices.CommitentSum = prices.CommitentCount * park.CommitentPrice;
        prices.totalSum = prices.SelfSum + prices.CommitentSum;
        return prices;
    }

    /// <summary>The token of the loginData cookie (URL-encoded JSON of LoginInfo), or "".</summary>
    private static string LoginToken(HttpContext ctx)
    {
        try
        {
            var cookie = ctx.Request.Cookies["loginData"];
            return string.IsNullOrEmpty(cookie) ? ""
                : JsonSerializer.Deserialize<LoginInfo>(Uri.UnescapeDataString(cookie), new JsonSerializerOptions { PropertyNameCaseInsensitive = true })?.token ?? "";
        }
        catch (JsonException)
        {
            return "";
        }
    }
}

public class DriversStatsRequest
{
    public DateTimeOffset month { get; set; }
    public string? query { get; set; }
    public bool onlySelfEmployed { get; set; }
}

/// <summary><see cref="GetMonthLyReportRequest"/>, its dates read as the client's own clock time.</summary>
public class MonthlyReportRequest
{
    public int skip { get; set; }
    public int take { get; set; }
    public string? query { get; set; }
    public DateTimeOffset start { get; set; }
    public DateTimeOffset end { get; set; }
}
