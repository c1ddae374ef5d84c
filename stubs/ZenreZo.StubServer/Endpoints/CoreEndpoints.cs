/*
 * Maps the sign-in, current-user and deposit routes over the shared Store, and the two sign-in
 * routes lock the store while they read or change its admins, parks and users. Park-user sign-in
 * has a second step for users with SMS confirmation on. The first call, sent without a code, draws
 * a six-digit code, only writes it to the console and answers with IsSuccess false and IsSmsSend
 * true. The next call must repeat that code, and a match clears it so it cannot be reused. The
 * GetMe, Balance and Wallets routes run through store.Partner and read the caller's park from the
 * session it passes in.
 */
using System.Security.Claims;
using ZenreZo.Library.Models.ApiModels;
using ZenreZo.Library.Models.ApiModels.MainAdmin.AuthModels;
using ZenreZo.Library.Models.ApiModels.TalnorenPartners;
using ZenreZo.Library.Models.Authentication;
using static ZenreZo.StubServer.Store;

namespace ZenreZo.StubServer;

/// <summary>
/// Sign-in of park users and of the main admin, the current user and the park's deposit.
/// </summary>
public static class CoreEndpoints
{
    public static void MapCoreEndpoints(this WebApplication app)
    {
        app.MapPost("/api/Auth/login", (LoginRequest request, Store store) =>
        {
            lock (store)
            {
                var admin = store.Admins.FirstOrDefault(a => a.UserName == request.UserName && a.Password == request.Password);
                if (admin == null)
                    return Results.Text("Неверный логин или пароль", statusCode: 401);
                var expiry = DateTime.Now.AddHours(2);
                return Results.Json(new LoginResponse
                {
                    token = store.IssueToken(admin.UserName, PartnerRoles, expiry),
                    role = admin.Role,
                    expiryTime = expiry
                });
            }
        });

        app.MapPost("api/Auth/GetToken", (AuthenticationUserModel request, Store store) =>
        {
            lock (store)
            {
                var park = store.Parks.FirstOrDefault(p => string.Equals(p.Domain, request.Domain, StringComparison.OrdinalIgnoreCase) && p.IsActive);
                var user = park?.Users.FirstOrDefault(u => u.Login == request.Login && u.Password == request.Password);
                if (park == null || user == null)
                    return Results.Json(Fail<AuthenticatedUserModel>("Неверный логин или пароль"));
                if (user.SmsConfirm)
                {
                    if (string.IsNullOrEmpty(request.ConfirmCode))
                    {
                        user.SmsCode = Random.Shared.Next(100000, 1000000).ToString();
                        Console.WriteLine($"SMS to {user.Phone}: code {user.SmsCode}");
                        return Results.Json(new Library.Models.ApiModels.BaseModel.BaseResponse<AuthenticatedUserModel>
                        {
                            IsSuccess = false,
                            Message = "Код отправлен",
                            Data = new AuthenticatedUserModel { IsSmsSend = true, Info = $"Код отправлен на номер {user.Phone}" }
                        });
                    }
                    if (request.ConfirmCode != user.SmsCode)
                        return Results.Json(Fail<AuthenticatedUserModel>("Неверный код"));
                    user.SmsCode = null;
                }
                var expiry = DateTime.Now.AddHours(request.RememberMe ? 24 * 7 : 8);
                return Results.Json(Ok(new AuthenticatedUserModel
                {
                    token = store.IssueToken(user.Name, user.Roles, expiry, park, user.Id),
                    dateTime = DateTime.Now,
                    expiry = expiry
                }));
            }
        });

        app.MapGet("api/user/GetMe", (HttpContext ctx, Store store) => store.Partner(ctx, s => Results.Json(Ok(new UserData
        {
            Id = s.UserId ?? "",
            Name = s.Name,
            Roles = s.Roles,
            AccessPages = new(),
            Setting = s.Park.Setting,
            ParkId = s.Park.Id.ToString(),
            ForEats = s.Park.ForEats,
            TransactionCategories = s.Park.TransactionCategories
        }))));

        app.MapGet("api/talnoren/Balance", (HttpContext ctx, Store store) => store.Partner(ctx, s =>
            Results.Json(Ok(new PartnerInfo { Balance = s.Park.Balance, Overdraft = s.Park.Overdraft }))));

        app.MapGet("api/talnoren/Wallets", (HttpContext ctx, Store store) => store.Partner(ctx, s =>
            Results.Json(Ok(s.Park.Wallets.OrderByDescending(w => w.Date).ToList()))));
    }
}
