/*
 * Registers the partner settings calls on the app, and each one runs its body through
 * store.Partner, which gives it the caller's park. Each handler checks the request and then edits
 * that park's lists in place, answering with Ok or Fail wrapped in JSON. A partner update keeps
 * the stored courier access flag and rebuilds the balance rules with one rule per category,
 * numbering new rules above the highest existing Id. Exceptional rows, contacts and PINFL changes
 * find drivers by DriverId, and list calls fall back to a page of 50 when Take is not positive.
 * The Park part adds the exceptional drivers, contacts and per-driver SMS counters that these
 * handlers share.
 */
using ZenreZo.Library.Models.ApiModels.BaseModel;
using ZenreZo.Library.Models.ApiModels.Contacts;
using ZenreZo.Library.Models.ApiModels.Drivers;
using ZenreZo.Library.Models.ApiModels.Drivers.ExceptionalDrivers;
using ZenreZo.Library.Models.ApiModels.Drivers.SelfDriverModels;
using ZenreZo.Library.Models.ApiModels.Partners;
using ZenreZo.Library.Models.ApiModels.Pinfls;
using ZenreZo.Library.Models.ApiModels.SelectModels;
using ZenreZo.Library.Models.ApiModels.Users;
using static ZenreZo.StubServer.Store;

namespace ZenreZo.StubServer;

/// <summary>
/// The settings pages: the partner's company data and bank details, the drivers with their own work
/// rules, the park's users, the drivers' contacts, SMS limits and PINFLs.
/// </summary>
public static class SettingEndpoints
{
    public static void MapSettingEndpoints(this WebApplication app)
    {
        app.MapPost("api/partner/Update", (PartnerInfoModel model, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            if (string.IsNullOrWhiteSpace(model.Name))
                return Results.Json(Fail<PartnerInfoModel>("Укажите название компании"));
            var ruleId = model.SelfEmployment?.NotSelfEmployedWorkRuleId;
            if (!string.IsNullOrEmpty(ruleId) && s.Park.WorkRules.All(w => w.Id != ruleId))
                return Results.Json(Fail<PartnerInfoModel>("Правило работы не найдено"));

            var partner = s.Park.Partner;
            partner.Name = model.Name.Trim();
            partner.TransferInterval = model.TransferInterval;
            partner.AfterChargeForRequest = model.AfterChargeForRequest;
            partner.CheckSelfEmployment = model.CheckSelfEmployment;
            partner.Client = model.Client ?? partner.Client;
            if (model.Courier != null)
            {
                model.Courier.IsAccess = partner.Courier.IsAccess;
                partner.Courier = model.Courier;
            }
            if (model.SelfEmployment != null)
                partner.SelfEmployment = model.SelfEmployment;

            var nextId = partner.BalanceRuleList.Select(r => r.Id).DefaultIfEmpty(0).Max();
            partner.BalanceRuleList = (model.BalanceRuleList ?? new())
                .Where(r => !string.IsNullOrEmpty(r.CategoryId))
                .GroupBy(r => r.CategoryId).Select(g => g.First())
                .Select(r => new PartnerBalanceRuleModel
                {
                    Id = r.Id != 0 ? r.Id : ++nextId,
                    CategoryId = r.CategoryId,
                    Name = s.Park.Categories.FirstOrDefault(c => c.Id == r.CategoryId)?.Name ?? r.Name,
                    Type = r.Type
                }).ToList();
            return Results.Json(Ok(partner));
        }));

        app.MapPost("api/partner/UpdateBank", (PartnerBankData bank, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            if (string.IsNullOrWhiteSpace(bank.CompanyTin))
                return Results.Json(Fail<PartnerInfoModel>("Укажите ИНН"));
            if (string.IsNullOrWhiteSpace(bank.CompanyMFO))
                return Results.Json(Fail<PartnerInfoModel>("Укажите МФО"));
            if (string.IsNullOrWhiteSpace(bank.CompanyAccountNo))
                return Results.Json(Fail<PartnerInfoModel>("Укажите Расчетный счет"));

            var partner = s.Park.Partner;
            bank.Id = partner.BankData.Id != 0 ? partner.BankData.Id : partner.Id != 0 ? partner.Id : 1;
            partner.BankData = bank;
            return Results.Json(Ok(partner));
        }));

        app.MapPost("api/DriverExceptional/GetDrivers", (BaseListRequest request, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            var rows = s.Park.ExceptionalDrivers.Select(e => Exceptional(s.Park, e))
                .Where(e => SharedEndpoints.Matches(request.Search, e.FullName, e.Phone, e.CarNumber, e.Pinfl)).ToList();
            return Results.Json(Ok(rows.Skip(request.Skip).Take(request.Take > 0 ? request.Take : 50).ToList(), rows.Count));
        }));

        app.MapPost("api/DriverExceptional/Update", (List<ExceptionalDriverModel> request, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            var unknown = request.FirstOrDefault(r => s.Park.Drivers.All(d => d.DriverId != r.DriverId));
            if (unknown != null)
                return Results.Json(Fail<bool>($"Водитель {unknown.DriverId} не найден"));
            foreach (var row in request)
            {
                s.Park.ExceptionalDrivers.RemoveAll(e => e.DriverId == row.DriverId);
                if (!string.IsNullOrEmpty(row.Comment) || !string.IsNullOrEmpty(row.CancelWorkRuleId)
                    || !string.IsNullOrEmpty(row.RegisterWorkRuleId) || row.IgnoreWorkRule)
                    s.Park.ExceptionalDrivers.Add(Exceptional(s.Park, row));
            }
            return Results.Json(Ok(true));
        }));

        app.MapGet("api/user/List", (HttpContext ctx, Store store) => store.Partner(ctx, s =>
            Results.Json(Ok(s.Park.Users.Select((u, i) => new UserListModel
            {
                Id = u.Id, Number = i + 1, Name = u.Login, Phone = u.Phone ?? "", Password = "",
                IsPhoneConfirmed = u.SmsConfirm, Roles = u.Roles.ToList()
            }).ToList()))));

        app.MapGet("api/user/Roles", (HttpContext ctx, Store store) => store.Partner(ctx, s =>
            Results.Json(Ok(PartnerRoles.Select(r => new IdNameModel(r, r)).ToList()))));

        app.MapPost("api/user/Update", (UserListModel model, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            var login = model.Name?.Trim() ?? "";
            if (login == "")
                return Results.Json(Fail<bool>("Введите логин"));
            var badRole = (model.Roles ?? new()).FirstOrDefault(r => !PartnerRoles.Contains(r));
            if (badRole != null)
                return Results.Json(Fail<bool>($"Неизвестная роль {badRole}"));
            if (s.Park.Users.Any(u => u.Login == login && u.Id != model.Id))
                return Results.Json(Fail<bool>("Пользователь с таким логином уже существует"));

            var user = s.Park.Users.FirstOrDefault(u => u.Id == model.Id);
            if (string.IsNullOrEmpty(model.Id))
            {
                if (string.IsNullOrEmpty(model.Password))
                    return Results.Json(Fail<bool>("Введите пароль"));
                user = new ParkUser { Id = "u-" + Guid.NewGuid().ToString("N")[..8], Name = login };
                s.Park.Users.Add(user);
            }
            else if (user == null)
                return Results.Json(Fail<bool>("Пользователь не найден"));

            user.Login = login;
            user.Phone = model.Phone?.Replace("+", "").Trim() ?? "";
            user.Roles = (model.Roles ?? new()).Distinct().ToList();
            if (!string.IsNullOrEmpty(model.Password))
                user.Password = model.Password;
            return Results.Json(Ok(true));
        }));

        app.MapGet("api/user/Delete", (string id, HttpContext ctx, Store store) => store.Partner(ctx, s =>
            Results.Json(s.Park.Users.RemoveAll(u => u.Id == id) > 0 ? Ok(true) : Fail<bool>("Пользователь не найден"))));

        app.MapGet("api/contact/List", (string driverId, HttpContext ctx, Store store) => store.Partner(ctx, s =>
            Results.Json(Ok(s.Park.Contacts.Where(c => c.DriverId == driverId).ToList()))));

        app.MapPost("api/contact/Update", (UpdateRequest request, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            var phone = request.Phone?.Replace("+", "").Trim() ?? "";
            if (phone.Length != 12 || !phone.StartsWith("998") || !phone.All(char.IsDigit))
                return Results.Json(Fail<bool>("Введите номер телефона в формате 998XXXXXXXXX"));
            var contacts = s.Park.Contacts.Where(c => c.DriverId == request.DriverId).ToList();
            if (contacts.Count == 0)
                return Results.Json(Fail<bool>("Контакт не найден"));
            contacts.ForEach(c => c.Phone = phone);
            return Results.Json(Ok(true));
        }));

        app.MapGet("api/contact/AddPinfl", (string driverId, string? pinfl, HttpContext ctx, Store store) => store.Partner(ctx, s =>
            Results.Json(SetPinfl(s.Park, driverId, pinfl, replace: false))));

        app.MapGet("api/contact/ChangePinfl", (string driverId, string? pinfl, HttpContext ctx, Store store) => store.Partner(ctx, s =>
            Results.Json(SetPinfl(s.Park, driverId, pinfl, replace: true))));

        app.MapGet("api/contact/RefreshSMSLimit", (string driverId, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            if (s.Park.Drivers.All(d => d.DriverId != driverId))
                return Results.Json(Fail<bool>("Водитель не найден"));
            s.Park.SmsSent[driverId] = 0;
            return Results.Json(Ok(true));
        }));

        app.MapPost("api/Pinfls/GetPinfls", (GetDriversPinflRequest request, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            var rows = s.Park.Drivers.Where(d => string.IsNullOrEmpty(d.Pinfl) != request.withPinfls)
                .Where(d => SharedEndpoints.Matches(request.Search, d.Name, d.Phone, d.CarNumber, d.Pinfl)).ToList();
            var page = rows.Skip(request.Skip).Take(request.Take > 0 ? request.Take : 50).Select((d, i) => new DriverInfoModel
            {
                Id = d.Id, Number = request.Skip + i + 1, DriverId = d.DriverId, ApiId = d.ApiId, Name = d.Name, Phone = d.Phone,
                CarNumber = d.CarNumber, CarModel = d.CarModel, Pinfl = d.Pinfl, Balance = d.Balance, FinePercent = d.FinePercent,
                IsChargeLocked = d.IsChargeLocked, IsCommitent = d.IsCommitent
            }).ToList();
            return Results.Json(Ok(new SelfDriverPageInfo { Drivers = page, Total = rows.Count }, rows.Count));
        }));

        app.MapGet("api/Pinfls/AddPinfl", (string driverId, string? pinfl, HttpContext ctx, Store store) => store.Partner(ctx, s =>
            Results.Json(SetPinfl(s.Park, driverId, pinfl, replace: false))));
    }

    /// <summary>
    /// Gives a driver a PINFL (14 digits); without <paramref name="replace"/> a driver who has one
    /// already is refused.
    /// </summary>
    private static BaseResponse<bool> SetPinfl(Park park, string driverId, string? pinfl, bool replace)
    {
        pinfl = pinfl?.Trim() ?? "";
        var driver = park.Drivers.FirstOrDefault(d => d.DriverId == driverId);
        if (driver == null)
            return Fail<bool>("Водитель не найден");
        if (pinfl.Length != 14 || !pinfl.All(char.IsDigit))
            return Fail<bool>("ПИНФЛ должен состоять из 14 цифр");
        if (!replace && !string.IsNullOrEmpty(driver.Pinfl))
            return Fail<bool>("У водителя уже есть ПИНФЛ");
        driver.Pinfl = pinfl;
        return Ok(true);
    }

    /// <summary>An exceptional driver's row with the name, car, phone and PINFL of the fleet's driver.</summary>
    private static ExceptionalDriverModel Exceptional(Park park, ExceptionalDriverModel row)
    {
        var driver = park.Drivers.FirstOrDefault(d => d.DriverId == row.DriverId);
        return new ExceptionalDriverModel
        {
            DriverId = row.DriverId,
            FullName = driver?.Name ?? row.FullName,
            CarNumber = driver?.CarNumber ?? row.CarNumber,
            Phone = driver?.Phone ?? row.Phone,
            Pinfl = driver?.Pinfl ?? row.Pinfl,
            Comment = row.Comment ?? "",
            CancelWorkRuleId = row.CancelWorkRuleId ?? "",
            RegisterWorkRuleId = row.RegisterWorkRuleId ?? "",
            IgnoreWorkRule = row.IgnoreWorkRule
        };
    }
}

public partial class Park
{
    /// <summary>Drivers with their own work rules on a change of self-employment.</summary>
    public List<ExceptionalDriverModel> ExceptionalDrivers { get; set; } = new();
    /// <summary>The drivers' contacts in the park's bot.</summary>
    public List<ContactList> Contacts { get; set; } = new();
    /// <summary>SMS sent to each driver (by DriverId) since the limit was last refreshed.</summary>
    public Dictionary<string, int> SmsSent { get; set; } = new();
}
