using System.Text;
using ZenreZo.Library.Enums;
using ZenreZo.Library.Models.ApiModels.Drivers;
using ZenreZo.Library.Models.ApiModels.Drivers.SelfDriverModels;
using ZenreZo.Library.Models.ApiModels.SelfEmployment;
using ZenreZo.Library.Models.ApiModels.SelfEmployment.Addresses;
using ZenreZo.Library.ServiceModels.CreateSelfEmployment;
using ZenreZo.Library.ServiceModels.SelfEmploymentCommitent;
using static ZenreZo.StubServer.Store;

namespace ZenreZo.StubServer;

/// <summary>
/// The self-employment page: the government registry of self-employed persons (their activities,
/// certificates, claims and histories, kept per park), its address directory, and the park's
/// drivers by self-employment state with the month's prices.
/// </summary>
public static class SelfEmploymentEndpoints
{
    public static void MapSelfEmploymentEndpoints(this WebApplication app)
    {
        app.MapGet("api/SelfEmployment/GetRegions", (HttpContext ctx, Store store) => store.Partner(ctx, s =>
            Results.Json(Ok(s.Park.SelfEmpRegions))));

        app.MapGet("api/SelfEmployment/GetDistricts", (int regionId, HttpContext ctx, Store store) => store.Partner(ctx, s =>
            Results.Json(Ok(s.Park.SelfEmpDistricts.Where(d => d.regionId == regionId).ToList()))));

        app.MapGet("api/SelfEmployment/GetVillages", (int districtId, HttpContext ctx, Store store) => store.Partner(ctx, s =>
            Results.Json(Ok(s.Park.SelfEmpVillages.Where(v => v.districtId == districtId).ToList()))));

        app.MapGet("api/SelfEmployment/GetSettings", (HttpContext ctx, Store store) => store.Partner(ctx, s =>
            Results.Json(Ok(s.Park.SelfEmpSettings))));

        app.MapGet("api/SelfEmployment/GetEmpCommitent", (string? apiId, string pinfl, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            var person = Person(store, s.Park, pinfl);
            if (person == null)
                return Results.Json(Fail<CheckEmploymentAndCommintentRes>("Человек с этим пинфлом не найден"));
            // The check also brings the driver's own row up to date with the registry.
            var driver = s.Park.Drivers.FirstOrDefault(d => !string.IsNullOrEmpty(apiId) && d.DriverId == apiId);
            if (driver != null)
            {
                driver.IsCommitent = person.IsCommitent;
                if (person.IsSelfEmployed != IsSelfEmployed(driver.SelfEmployment))
                    driver.SelfEmployment = person.IsSelfEmployed ? SelfEmploymentStep.Active : SelfEmploymentStep.Canceled;
            }
            return Results.Json(Ok(new CheckEmploymentAndCommintentRes
            {
                PersonId = s.Park.SelfEmpPersons.IndexOf(person) + 1,
                Pinfl = person.Pinfl,
                FullName = RegistryName(store, pinfl),
                CompanyName = s.Park.Partner.Name,
                CompanyTin = s.Park.SelfEmpSettings.Tin,
                isSelEmpolyed = person.IsSelfEmployed,
                isCommintentCompany = person.IsCommitent,
                SelfEmploymentDoc = person.IsSelfEmployed ? person.CertificateId : "",
                CreateDate = person.CreateDate,
                CommitentCreateDate = person.CommitentCreateDate,
                Activities = s.Park.SelfEmpActivities.Where(a => a.Pinfl == pinfl).Select(a => new PersonActivityResponse
                {
                    Code = a.Code, Activity = a.Activity, RegestrationDate = a.RegestrationDate, IsCancled = a.IsCancled
                }).ToList(),
                SelfEmploymentHistories = s.Park.SelfEmpHistories.Where(h => h.Pinfl == pinfl).Select(h => new SelfEmploymentHistory
                {
                    Name = h.Name, Step = h.Step, Date = h.Date, LinkExpireDate = h.LinkExpireDate, Link = h.Link, CertificateCode = h.CertificateCode
                }).ToList()
            }));
        }));

        app.MapPost("api/SelfEmployment/Create", (string? apiId, bool isCreateCommitent, SelfEmploymentCreate request, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            var person = Person(store, s.Park, request.pinfl);
            if (person == null)
                return Results.Json(Fail<string>("Человек с этим пинфлом не найден"));
            if (person.IsSelfEmployed)
                return Results.Json(Fail<string>("Этот пинфл имеет самозанятость"));
            var driver = s.Park.Drivers.FirstOrDefault(d => !string.IsNullOrEmpty(apiId) && d.DriverId == apiId)
                ?? s.Park.Drivers.FirstOrDefault(d => d.Pinfl == request.pinfl);
            var now = DateTime.Now;
            var claim = new SelfEmpClaimRow
            {
                Id = s.Park.SelfEmpClaims.Select(c => c.Id).DefaultIfEmpty().Max() + 1,
                Pinfl = request.pinfl,
                DriverId = driver?.DriverId ?? "",
                Name = string.IsNullOrEmpty(request.name) ? RegistryName(store, request.pinfl) : request.name,
                Phone = request.phone,
                CarNumber = driver?.CarNumber ?? "",
                Status = ClaimStatus.created,
                IsCommitent = isCreateCommitent,
                CreateDate = now,
                ExpireDate = now.AddDays(3),
                Link = $"https://selfemp.example/claim/{Guid.NewGuid():N}"
            };
            s.Park.SelfEmpClaims.Add(claim);
            s.Park.SelfEmpHistories.Add(new SelfEmpHistoryRow
            {
                Pinfl = request.pinfl, Name = "Регистрация самозанятости", Step = SelfEmploymentStep.SendedLink,
                Date = now, LinkExpireDate = claim.ExpireDate, Link = claim.Link
            });
            if (driver != null)
                driver.SelfEmployment = SelfEmploymentStep.SendedLink;
            return Results.Json(Ok(claim.Link));
        }));

        app.MapGet("api/SelfEmployment/DownloadCertificate", (string sourceId, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            var person = s.Park.SelfEmpPersons.FirstOrDefault(p => p.IsSelfEmployed && p.CertificateId == sourceId);
            return Results.Json(person == null ? Fail<string>("Документ не найден")
                : Ok(Convert.ToBase64String(CertificatePdf(sourceId, person.Pinfl))));
        }));

        // A plain link the browser opens, so no token: the certificate is looked up in every park.
        app.MapGet("api/employment/GetCertificate", (string sourceId, Store store) =>
        {
            lock (store)
            {
                var person = store.Parks.SelectMany(p => p.SelfEmpPersons).FirstOrDefault(p => p.IsSelfEmployed && p.CertificateId == sourceId);
                return person == null ? Results.NotFound() : Results.File(CertificatePdf(sourceId, person.Pinfl), "application/pdf", sourceId + ".pdf");
            }
        });

        app.MapGet("api/DriverSelfData/DriverCounts", (HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            var drivers = s.Park.Drivers;
            return Results.Json(Ok(new EmploymentCountData
            {
                Employment = drivers.Count(d => IsSelfEmployed(d.SelfEmployment)),
                NotEmploymentCancel = drivers.Count(d => IsCancelled(d.SelfEmployment)),
                NotEmploymentNone = drivers.Count(d => !IsSelfEmployed(d.SelfEmployment) && !IsCancelled(d.SelfEmployment)),
                Commitent = drivers.Count(d => d.IsCommitent),
                NotCommitent = drivers.Count(d => !d.IsCommitent)
            }));
        }));

        app.MapPost("api/DriverSelfData/Drivers", (RequestSelfDriverList request, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            var found = s.Park.Drivers
                .Where(d => request.WithEmployment == null || IsSelfEmployed(d.SelfEmployment) == request.WithEmployment)
                .Where(d => request.WithCommitent == null || d.IsCommitent == request.WithCommitent)
                .Where(d => SharedEndpoints.Matches(request.Search, d.Name, d.Phone, d.CarNumber, d.Pinfl))
                .ToList();
            var page = found.Skip(request.Skip).Take(request.Take).Select((d, i) => DriverInfo(d, request.Skip + i + 1)).ToList();
            return Results.Json(Ok(new SelfDriverPageInfo { Drivers = page, Total = found.Count }, found.Count));
        }));

        app.MapPost("api/DriverSelfData/Prices", (SelfCommitentPriceRequest request, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            var selfCount = Claims(s.Park, request.Date, true).Count;
            var commitentCount = ActiveCommitents(s.Park, request.Date).Count;
            var response = new SelfCommitentPriceResponse
            {
                SelfCount = selfCount,
                SelfSum = selfCount * s.Park.SelfEmploymentPrice,
                CommitentCount = commitentCount,
                CommitentSum = commitentCount * s.Park.CommitentPrice
            };
            response.totalSum = response.SelfSum + response.CommitentSum;
            return Results.Json(Ok(response));
        }));

        app.MapPost("api/DriverSelfData/GetActiveDrivers", (SelfCommitentPriceRequest request, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            var found = ActiveCommitents(s.Park, request.Date).Where(a => SharedEndpoints.Matches(request.Search, a.Name, a.Phone, a.CarNumber, a.Pinfl)).ToList();
            return Results.Json(Ok(found.Skip(request.Skip).Take(request.Take).ToList(), found.Count));
        }));

        app.MapPost("api/DriverSelfData/GetCreatedSelfEmploymetns", (RequestSelfEmpCreatedDriverList request, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            var found = Claims(s.Park, request.Date, request.isOnlySuccess).Where(c => SharedEndpoints.Matches(request.Search, c.Name, c.Phone, c.CarNumber, c.Pinfl)).ToList();
            return Results.Json(Ok(new SelfEmpCreatedDriversInfo { SelfEmpDrivers = found.Skip(request.Skip).Take(request.Take).ToList(), Total = found.Count }, found.Count));
        }));
    }

    /// <summary>The registration steps at which a driver counts as self-employed.</summary>
    public static bool IsSelfEmployed(SelfEmploymentStep step) =>
        step is SelfEmploymentStep.Active or SelfEmploymentStep.Registered or SelfEmploymentStep.Completed;

    public static bool IsCancelled(SelfEmploymentStep step) => step is SelfEmploymentStep.Canceled or SelfEmploymentStep.Declined;

    static string RegistryName(Store store, string pinfl) =>
        store.Registry.FirstOrDefault(r => r.personalNum == pinfl)?.name ?? "";

    /// <summary>
    /// The registry's person by PINFL; a person the park has not checked yet is taken from the tax
    /// registry. Null for a PINFL neither knows.
    /// </summary>
    static SelfEmpPersonRow? Person(Store store, Park park, string pinfl)
    {
        var person = park.SelfEmpPersons.FirstOrDefault(p => p.Pinfl == pinfl);
        if (person != null || string.IsNullOrEmpty(pinfl) || string.IsNullOrEmpty(RegistryName(store, pinfl)))
            return person;
        person = new SelfEmpPersonRow { Pinfl = pinfl, IsSelfEmployed = store.Registry.First(r => r.personalNum == pinfl).selfEmployment ?? false };
        park.SelfEmpPersons.Add(person);
        return person;
    }

    /// <summary>The driver row with its self-employment step as true (self-employed), false (cancelled) or null (none).</summary>
    static DriverInfoModel DriverInfo(DriverRow d, int number) => new()
    {
        Id = d.Id, Number = number, DriverId = d.DriverId, ApiId = d.ApiId, Name = d.Name, Phone = d.Phone,
        CarNumber = d.CarNumber, CarModel = d.CarModel, Pinfl = d.Pinfl, LastTransactionDate = d.LastActivity,
        Balance = d.Balance, FinePercent = d.FinePercent, IsChargeLocked = d.IsChargeLocked, IsCommitent = d.IsCommitent,
        SelfEmployment = IsSelfEmployed(d.SelfEmployment) ? true : IsCancelled(d.SelfEmployment) ? false : null
    };

    public static bool InMonth(DateTime? date, DateTime month) => date?.Year == month.Year && date?.Month == month.Month;

    /// <summary>The month's claims, as the list shows them: pending, registered or disconnected.</summary>
    static List<SelfEmpCreatedDrivers> Claims(Park park, DateTime month, bool onlyRegistered) =>
        park.SelfEmpClaims.Where(c => InMonth(c.CreateDate, month)).OrderByDescending(c => c.CreateDate)
            .Select(c => new SelfEmpCreatedDrivers
            {
                Name = c.Name, IsCommitent = c.IsCommitent, CarNumber = c.CarNumber, Pinfl = c.Pinfl, Phone = c.Phone,
                CreateDate = c.CreateDate, ExpireDate = c.ExpireDate, FinishDate = c.FinishDate,
                status = c.Status switch
                {
                    ClaimStatus.registered or ClaimStatus.Registered => ClaimStatus.Registered,
                    ClaimStatus.cancelled or ClaimStatus.cancelling or ClaimStatus.Disconnected => ClaimStatus.Disconnected,
                    _ => ClaimStatus.Pending
                }
            })
            .Where(c => !onlyRegistered || c.status == ClaimStatus.Registered).ToList();

    /// <summary>The commitent drivers with an order (a transaction or their last activity) in the month.</summary>
    static List<ActiveCommitent> ActiveCommitents(Park park, DateTime month) =>
        park.Drivers.Where(d => d.IsCommitent)
            .Select(d => (Driver: d, First: park.Transactions.Where(t => t.DriverId == d.DriverId).Select(t => (DateTime?)t.Date)
                .Append(d.LastActivity).Where(t => InMonth(t, month)).Min()))
            .Where(x => x.First != null)
            .Select(x => new ActiveCommitent
            {
                Name = x.Driver.Name, SelfEmployment = x.Driver.SelfEmployment, IsCommitent = true, CarNumber = x.Driver.CarNumber,
                Pinfl = x.Driver.Pinfl, Phone = x.Driver.Phone, FirstOrderDate = x.First,
                CommitentDate = park.SelfEmpPersons.FirstOrDefault(p => p.Pinfl == x.Driver.Pinfl && p.Pinfl != "")?.CommitentCreateDate
            }).ToList();

    /// <summary>A one-page PDF naming the certificate and its holder's PINFL.</summary>
    static byte[] CertificatePdf(string sourceId, string pinfl) =>
        TelegramTermsEndpoints.OfferPdf(new[] { $"Self-employment certificate {sourceId}", $"PINFL: {pinfl}" });
}

public partial class Park
{
    /// <summary>The park's self-employment settings: its TIN, the preset address and commitent access.</summary>
    public SelfEmploymentSettings SelfEmpSettings { get; set; } = new();
    /// <summary>The address directory; region ids are the tax registry's ns10Code, district nsCode its ns11Code.</summary>
    public List<SelfEmploymentRegions> SelfEmpRegions { get; set; } = new();
    public List<SelfEmploymentDistricts> SelfEmpDistricts { get; set; } = new();
    public List<SelfEmploymentVillages> SelfEmpVillages { get; set; } = new();
    public List<SelfEmpPersonRow> SelfEmpPersons { get; set; } = new();
    public List<SelfEmpActivityRow> SelfEmpActivities { get; set; } = new();
    public List<SelfEmpHistoryRow> SelfEmpHistories { get; set; } = new();
    public List<SelfEmpClaimRow> SelfEmpClaims { get; set; } = new();
}

/// <summary>A person of the self-employment registry as the park sees it (commitent is per company).</summary>
public class SelfEmpPersonRow
{
    public string Pinfl { get; set; } = "";
    public bool IsSelfEmployed { get; set; }
    public bool IsCommitent { get; set; }
    public DateTime? CreateDate { get; set; }
    public DateTime? CommitentCreateDate { get; set; }
    public string CertificateId { get; set; } = "";
}

public class SelfEmpActivityRow
{
    public string Pinfl { get; set; } = "";
    public int Code { get; set; }
    public string Activity { get; set; } = "";
    public DateTime? RegestrationDate { get; set; }
    public bool IsCancled { get; set; }
}

public class SelfEmpHistoryRow
{
    public string Pinfl { get; set; } = "";
    public string Name { get; set; } = "";
    public SelfEmploymentStep Step { get; set; }
    public DateTime? Date { get; set; }
    public DateTime? LinkExpireDate { get; set; }
    public string? Link { get; set; }
    public string? CertificateCode { get; set; }
}

/// <summary>A registration claim: the link sent to a person and its state.</summary>
public class SelfEmpClaimRow
{
    public int Id { get; set; }
    public string Pinfl { get; set; } = "";
    public string DriverId { get; set; } = "";
    public string Name { get; set; } = "";
    public string Phone { get; set; } = "";
    public string CarNumber { get; set; } = "";
    public ClaimStatus Status { get; set; }
    public bool IsCommitent { get; set; }
    public DateTime? CreateDate { get; set; }
    public DateTime? ExpireDate { get; set; }
    public DateTime? FinishDate { get; set; }
    public string Link { get; set; } = "";
}
