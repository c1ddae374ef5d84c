using ZenreZo.Library.Enums;
using ZenreZo.Library.Models.ApiModels.Charges;
using ZenreZo.Library.Models.ApiModels.TalnorenPartners;
using ZenreZo.Library.Models.ApiModels.Transactions;
using static ZenreZo.StubServer.Store;

namespace ZenreZo.StubServer;

/// <summary>
/// Payouts: the card check of the payment processor, a transfer from a driver's balance to a card,
/// the deposit top-up confirmed by an SMS code, and the weekly bank refund periods.
/// </summary>
public static class PayoutEndpoints
{
    public const decimal BankFee = 1.008m;

    public static void MapPayoutEndpoints(this WebApplication app)
    {
        app.MapPost("api/talnoren/Check", (CreateCardRequest request, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            var card = s.Park.CheckCard(request.Number, request.Validity, out var error);
            if (card == null)
                return Results.Json(Fail<CardData>(error));
            var token = Guid.NewGuid().ToString("N");
            s.Park.CardTokens[token] = card.Number;
            return Results.Json(Ok(new CardData { Token = token, HolderName = card.HolderName, Phone = card.Phone }));
        }));

        app.MapPost("api/charge/Charge", (CreateChargeRequest request, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            var park = s.Park;
            var driver = park.Drivers.FirstOrDefault(d => d.DriverId == request.DriverId);
            if (driver == null)
                return Results.Json(Fail<string>("Водитель не найден"));
            if (request.Amount < 1000 || request.Amount > driver.Balance)
                return Results.Json(Fail<string>($"Сумма должна быть от 1 000 до {driver.Balance:#,##0} сум"));
            var card = park.CheckCard(request.CardNumber, request.CardValidate, out var error);
            if (card == null)
                return Results.Json(Fail<string>(error));
            if (request.Amount > park.Balance + park.Overdraft)
                return Results.Json(Fail<string>("Недостаточно средств на депозите"));

            driver.Balance -= request.Amount;
            park.Balance -= request.Amount;
            var row = park.AddTransaction(driver.DriverId, TransactionType.Charge, request.Amount, "Списание", $"Перевод на карту ****{card.Number[^4..]}");
            return Results.Json(Ok(row.InvoiceId));
        }));

        app.MapPost("api/charge/FillDepositCreate", (FillDepositCreateRequest request, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            var park = s.Park;
            if (request.Amount < 1000 || request.Amount > 10_000_000)
                return Results.Json(Fail<FillDepositResponse>("Сумма должна быть от 1 000 до 10 000 000 сум"));
            var card = park.CheckCard(request.CardNumber, request.ExpireDate, out var error);
            if (card == null)
                return Results.Json(Fail<FillDepositResponse>(error));
            if (!park.CardTokens.TryGetValue(request.Token ?? "", out var number) || number != card.Number)
                return Results.Json(Fail<FillDepositResponse>("Карта не проверена"));

            var fill = new PendingFill
            {
                Id = Guid.NewGuid().ToString("N"),
                CardNumber = card.Number,
                Amount = request.Amount,
                Code = Random.Shared.Next(100000, 1000000).ToString()
            };
            park.PendingFills.Add(fill);
            // No SMS is sent here: the six-digit code is only written to the server console, so
            // whoever tests the top-up reads it there and passes it to FillDepositConfirm, where a
            // real processor would text it to the card holder's phone.
            Console.WriteLine($"SMS to {card.Phone}: code {fill.Code}");
            return Results.Json(Ok(new FillDepositResponse { Id = fill.Id }));
        }));

        app.MapPost("api/charge/FillDepositConfirm", (FillDepositConfirmResponse request, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            var park = s.Park;
            var fill = park.PendingFills.FirstOrDefault(f => f.Id == request.Id);
            if (fill == null)
                return Results.Json(Fail<string>("Платёж не найден"));
            if (fill.Code != request.Confirm?.Trim())
                return Results.Json(Fail<string>("Неверный код подтверждения"));

            park.PendingFills.Remove(fill);
            park.Balance += fill.Amount;
            park.Wallets.Add(new WalletModel { Date = DateTime.Now, AmountValue = fill.Amount, Note = "Пополнение депозита" });
            var row = park.AddTransaction("", TransactionType.DepositCharge, fill.Amount, "Пополнение депозита", $"Карта ****{fill.CardNumber[^4..]}");
            return Results.Json(Ok(row.InvoiceId));
        }));

        app.MapGet("api/bankTrans/LoadInitData", (HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            s.Park.LoadBankPeriods(DateTime.Now);
            return Results.Json(Ok(true));
        }));

        app.MapGet("api/bankTrans/List", (int skip, int take, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            var rows = s.Park.BankPeriods.OrderByDescending(p => p.DateFrom).ToList();
            return Results.Json(Ok(rows.Select((p, i) => p.ToModel(i + 1)).Skip(skip).Take(take).ToList(), rows.Count));
        }));

        app.MapPost("api/bankTrans/Send", (BankTransactionSendRequest request, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            var park = s.Park;
            var period = park.BankPeriods.FirstOrDefault(p => p.Id == request.Model?.Id);
            if (period == null)
                return Results.Json(Fail<bool>("Период не найден"));
            if (period.Status != BankTransactionStatus.New && period.Status != BankTransactionStatus.Error)
                return Results.Json(Fail<bool>("Перевод за этот период уже отправлен"));
            if (string.IsNullOrEmpty(park.Partner.BankData?.CompanyUuid))
                return Results.Json(Fail<bool>("Реквизиты не настроен"));
            if (request.Amount <= 0 || request.Amount > period.Amount - period.Payed)
                return Results.Json(Fail<bool>($"Сумма должна быть от 1 до {period.Amount - period.Payed:#,##0} сум"));
            var total = (long)Math.Ceiling(request.Amount * BankFee);
            if (total > park.Balance)
                return Results.Json(Fail<bool>("Итоговая сумма превышает депозит"));

            period.Status = BankTransactionStatus.Processing;
            period.SendDate = DateTime.Now;
            period.Payed += request.Amount;
            park.Balance -= total;
            park.Wallets.Add(new WalletModel { Date = DateTime.Now, AmountValue = -total, Note = "Возмещение по доставке" });
            return Results.Json(Ok(true));
        }));
    }
}

public partial class Park
{
    /// <summary>The payment processor's cards (number → holder, phone, expiry), the stand-in for its registry.</summary>
    public List<CardRegistryRow> CardRegistry { get; set; } = new();
    /// <summary>Card tokens the processor handed out by Check (token → number).</summary>
    public Dictionary<string, string> CardTokens { get; set; } = new();
    /// <summary>Deposit top-ups waiting for their SMS code.</summary>
    public List<PendingFill> PendingFills { get; set; } = new();
    /// <summary>The weekly periods of delivery refunds paid to the bank.</summary>
    public List<BankPeriodRow> BankPeriods { get; set; } = new();

    /// <summary>
    /// A card of the registry with a 16-digit number; an expiry, when given (not MinValue), must match its month.
    /// </summary>
    public CardRegistryRow? CheckCard(string? number, DateTime validity, out string error)
    {
        number = (number ?? "").Replace(" ", "");
        var card = number.Length == 16 && number.All(char.IsDigit) ? CardRegistry.FirstOrDefault(c => c.Number == number) : null;
        error = card == null ? "Карта не найдена" : "";
        if (card != null && validity != DateTime.MinValue && card.ExpireDate is { } expire
            && (expire.Year != validity.Year || expire.Month != validity.Month))
        {
            error = "Неверный срок действия карты";
            card = null;
        }
        return card;
    }

    public TransactionRow AddTransaction(string driverId, TransactionType type, decimal amount, string category, string description)
    {
        var id = Transactions.Count == 0 ? 1 : Transactions.Max(t => t.Id) + 1;
        var row = new TransactionRow
        {
            Id = id, Date = DateTime.Now, DriverId = driverId, Type = type, Status = TransactionStatus.Succese,
            YandexAmount = amount, TalnorenAmount = amount, InvoiceId = $"inv{id:00000}", Category = category, Description = description
        };
        Transactions.Add(row);
        return row;
    }

    /// <summary>
    /// Adds the missing weekly periods (Monday to Sunday) up to the week of <paramref name="now"/>, and
    /// recounts the unpaid ones from the park's transactions.
    /// </summary>
    public void LoadBankPeriods(DateTime now)
    {
        var start = BankPeriods.Count > 0
            ? BankPeriods.Max(p => p.DateTo).Date.AddDays(1)
            : WeekStart(Transactions.Count > 0 ? Transactions.Min(t => t.Date) : now);
        for (; start <= now; start = start.AddDays(7))
            BankPeriods.Add(new BankPeriodRow
            {
                Id = BankPeriods.Count == 0 ? 1 : BankPeriods.Max(p => p.Id) + 1,
                DateFrom = start, DateTo = start.AddDays(7).AddSeconds(-1), CreateDate = now
            });
        foreach (var period in BankPeriods.Where(p => p.Status == BankTransactionStatus.New && p.Payed == 0))
        {
            var rows = Transactions.Where(t => t.Date >= period.DateFrom && t.Date <= period.DateTo).ToList();
            period.Amount = (long)rows.Sum(t => t.YandexAmount);
            period.TransactionCount = rows.Count;
        }
    }

    private static DateTime WeekStart(DateTime date) => date.Date.AddDays(-(((int)date.DayOfWeek + 6) % 7));
}

public class CardRegistryRow
{
    public string Number { get; set; } = "";
    public string HolderName { get; set; } = "";
    public string Phone { get; set; } = "";
    public DateTime? ExpireDate { get; set; }
}

public class PendingFill
{
    public string Id { get; set; } = "";
    public string CardNumber { get; set; } = "";
    public int Amount { get; set; }
    public string Code { get; set; } = "";
}

public class BankPeriodRow
{
    public int Id { get; set; }
    public DateTime DateFrom { get; set; }
    public DateTime DateTo { get; set; }
    public long Amount { get; set; }
    public int TransactionCount { get; set; }
    public BankTransactionStatus Status { get; set; }
    public long Payed { get; set; }
    public string? CheckDatas { get; set; }
    public DateTime CreateDate { get; set; }
    public DateTime? SendDate { get; set; }
    public DateTime? FinishedDate { get; set; }

    public BankTransactionModel ToModel(int index) => new()
    {
        Id = Id, Index = index, DateFrom = DateFrom, DateTo = DateTo, Amount = Amount, TransactionCount = TransactionCount,
        Status = Status, Payed = Payed, CheckDatas = CheckDatas, CreateDate = CreateDate, SendDate = SendDate, FinishedDate = FinishedDate
    };
}
