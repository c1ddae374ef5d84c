/*
 * Maps the money routes of the caller's park over its transactions, salary sessions and wallet
 * debits. The transaction list computes its counts and sums over the whole filtered set, then
 * pages it, taking 10 rows when Take is zero or less. The xlsx download keeps only the request's
 * dates and drops its type, status and search filters. Send refuses an empty or already loaded
 * period, skips rows with no positive amount and queues the rest as Wait, with new row ids running
 * on from the highest existing one. No timer pays out the queued rows. Only the DateKey and
 * Histories requests run PayOut, which settles rows that have waited at least SalaryDelay. PayOut
 * adds a rounded 1% commission, so 2500 gives 25, and it takes 2525 from Balance when Balance plus
 * Overdraft covers that. A row without a card, or one the deposit cannot cover, is marked Error
 * instead. UpdateSalary puts any row that has not succeeded back in the queue with the new amount.
 * GetDebitList reads both ddMMyy dates as inclusive days.
 */
using System.Globalization;
using ClosedXML.Excel;
using ZenreZo.Library.Enums;
using ZenreZo.Library.Models.ApiModels.Excels;
using ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks;
using ZenreZo.Library.Models.ApiModels.Salaries;
using ZenreZo.Library.Models.ApiModels.SelectModels;
using ZenreZo.Library.Models.ApiModels.Transactions;
using static ZenreZo.StubServer.Store;

namespace ZenreZo.StubServer;

/// <summary>
/// The park's transactions (list, sums, xlsx export), the salary payout files (import, sessions,
/// history, re-send, xlsx export) and the service-fee debits of the park's wallet.
/// </summary>
public static class MoneyEndpoints
{
    private const string XlsxMime = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";

    /// <summary>How long a queued payout waits before the payment back end pays it out.</summary>
    public static readonly TimeSpan SalaryDelay = TimeSpan.FromSeconds(10);

    /// <summary>The names the transactions page gives the types.</summary>
    private static readonly Dictionary<TransactionType, string> TypeNames = new()
    {
        [TransactionType.Payment] = "Списание", [TransactionType.ManualPayment] = "Ручное списание",
        [TransactionType.Charge] = "Пополнение", [TransactionType.Charge_web] = "Пополнение (веб)",
        [TransactionType.ReturedCharge] = "Возврат средств", [TransactionType.ByYandexCanceled] = "Отменено Yandex",
        [TransactionType.DepositCharge] = "Пополнение депозита", [TransactionType.Income] = "Доход"
    };

    /// <summary>The header of a payout sheet; the import reads the first four columns.</summary>
    private static readonly string[] SalaryHeader = { "Id", "ФИО", "Сумма", "Период", "Телефон", "Номер карты", "Статус", "Причина" };

    public static void MapMoneyEndpoints(this WebApplication app)
    {
        app.MapPost("api/transaction/List", (TransactionListApiRequest request, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            var rows = FilterTransactions(s.Park, request);
            bool charge(TransactionRow t) => t.Type is TransactionType.Charge or TransactionType.DepositCharge;
            var result = new TransactionListResult
            {
                Total = rows.Count,
                ChargeCount = rows.Count(charge),
                PaymentCount = rows.Count(t => !charge(t)),
                YandexCharges = rows.Where(charge).Sum(t => t.YandexAmount),
                YandexPayments = rows.Where(t => !charge(t)).Sum(t => t.YandexAmount),
                TalnorenCharges = rows.Where(charge).Sum(t => t.TalnorenAmount),
                TalnorenPayments = rows.Where(t => !charge(t)).Sum(t => t.TalnorenAmount),
                CommitionCharges = rows.Where(charge).Sum(t => t.Commission),
                CommitionPayments = rows.Where(t => !charge(t)).Sum(t => t.Commission),
                Items = rows.Skip(request.Skip).Take(request.Take > 0 ? request.Take : 10)
                    .Select((t, i) => TransactionItem(s.Park, t, request.Skip + i + 1)).ToList()
            };
            return Results.Json(Ok(result, result.Total));
        }));

        app.MapPost("api/transaction/Download", (TransactionListApiRequest request, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            var items = FilterTransactions(s.Park, new TransactionListApiRequest { DtFrom = request.DtFrom, DtTo = request.DtTo })
                .Select((t, i) => TransactionItem(s.Park, t, i + 1)).ToList();
            using var workbook = new XLWorkbook();
            var sheet = workbook.Worksheets.Add("Транзакции");
            WriteRow(sheet, 1, "№", "Дата", "Водитель", "ID водителя", "Номер машины", "Тип", "Статус", "Сумма", "Сумма(Talnoren)", "Комиссия", "Чек");
            var r = 2;
            foreach (var t in items)
                WriteRow(sheet, r++, t.Number, t.Date, t.Name, t.DriverId, t.CarNumber, TypeNames.GetValueOrDefault(t.Type, t.Type.ToString()),
                    t.IsCanceled ? "Отменено" : "Успешно", t.YandexAmount, t.TalnorenAmount, t.Commission, t.InvoiceId);
            return Xlsx(workbook, $"transactions_{request.DtFrom:yyyyMMdd}_{request.DtTo:yyyyMMdd}.xlsx");
        }));

        app.MapGet("api/salary/Balance", (HttpContext ctx, Store store) => store.Partner(ctx, s =>
            Results.Json(Ok(new SalaryPartnerBalance { Balance = s.Park.Balance, Overdraft = s.Park.Overdraft }))));

        app.MapGet("api/salary/DateKey", (HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            PayOut(s.Park);
            return Results.Json(Ok(s.Park.SalarySessions.OrderByDescending(x => x.Created)
                .Select(x => new IdNameModel(x.Id.ToString(), x.Period)).ToList()));
        }));

        app.MapPost("api/salary/Histories", (HistoryRequest request, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            PayOut(s.Park);
            var session = s.Park.SalarySessions.FirstOrDefault(x => x.Id.ToString() == request.SessionValue);
            if (session == null)
                return Results.Json(Fail<SalaryListResult>("Период не найден"));
            var filtered = session.Rows.Where(x => request.Status == SalaryStatus.All || x.Status == request.Status).ToList();
            return Results.Json(Ok(new SalaryListResult
            {
                Total = session.Rows.Count,
                Waiting = session.Rows.Count(x => x.Status == SalaryStatus.Wait),
                Sended = session.Rows.Count(x => x.Status == SalaryStatus.Success),
                Error = session.Rows.Count(x => x.Status == SalaryStatus.Error),
                Cancel = session.Rows.Count(x => x.Status == SalaryStatus.Cancel),
                TotalForFilter = filtered.Count,
                Items = filtered.Skip(request.Skip).Take(request.Take > 0 ? request.Take : 10).Select(Copy).ToList()
            }, filtered.Count));
        }));

        app.MapGet("api/salary/ForSalary", (HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            var items = s.Park.Drivers.Where(d => s.Park.Cards.Any(c => c.DriverId == d.DriverId)).Select(d => Payee(s.Park, d)).ToList();
            return Results.Json(Ok(new SalaryListResult { Items = items, Total = items.Count, TotalForFilter = items.Count }, items.Count));
        }));

        app.MapPost("api/salary/NotFoundData", (NotFoundApiRequest request, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            var ids = request.ApiIds ?? new List<string>();
            var items = s.Park.Drivers.Where(d => d.ApiId != "" && ids.Contains(d.ApiId)).Select(d => Payee(s.Park, d)).ToList();
            return Results.Json(Ok(new SalaryListResult { Items = items, Total = items.Count, TotalForFilter = items.Count }, items.Count));
        }));

        app.MapPost("api/salary/ExcelData", (SalaryExcelData request, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            var rows = ReadSalarySheet(request.Data);
            return Results.Json(rows == null || rows.Count == 0
                ? new Library.Models.ApiModels.BaseModel.BaseResponse<List<DriverExcelData>> { IsSuccess = false, Message = "Файл не прочитан или пуст", Data = new() }
                : Ok(rows, rows.Count));
        }));

        app.MapPost("api/salary/Send", (SalarySendRequest request, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            var period = request.DateInterval?.Trim() ?? "";
            if (period == "")
                return Results.Json(Fail<bool>("Период выплаты не указан"));
            if (s.Park.SalarySessions.Any(x => x.Period == period))
                return Results.Json(Fail<bool>("Период выплаты уже быль загружен"));
            var datas = (request.datas ?? new()).Where(d => d.Amount > 0).ToList();
            if (datas.Count == 0)
                return Results.Json(Fail<bool>("Нет строк для выплаты"));
            var nextId = s.Park.SalarySessions.SelectMany(x => x.Rows).Select(x => x.Id).DefaultIfEmpty(0).Max();
            var session = new SalarySession
            {
                Id = s.Park.SalarySessions.Select(x => x.Id).DefaultIfEmpty(0).Max() + 1,
                Period = period,
                Created = DateTime.Now
            };
            foreach (var d in datas)
            {
                var driver = s.Park.Drivers.FirstOrDefault(x => x.ApiId == d.ApiId && d.ApiId != "");
                session.Rows.Add(new SalaryRow
                {
                    Id = ++nextId, Name = driver?.Name ?? d.Name ?? "", Phone = d.Phone ?? driver?.Phone ?? "", ApiId = d.ApiId ?? "",
                    UserId = driver?.Id ?? d.UserId, YandexId = d.YandexId ?? driver?.DriverId ?? "", CardNumber = d.CardNumber ?? "",
                    Amount = d.Amount, Status = SalaryStatus.Wait, Note = "", InvoiceId = "", Queued = DateTime.Now
                });
            }
            s.Park.SalarySessions.Add(session);
            return Results.Json(Ok(true));
        }));

        app.MapPost("api/salary/UpdateSalary", (SalaryDriverData request, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            var row = s.Park.SalarySessions.SelectMany(x => x.Rows).FirstOrDefault(x => x.Id == request.Id);
            if (row == null)
                return Results.Json(Fail<bool>("Строка не найдена"));
            if (row.Status == SalaryStatus.Success)
                return Results.Json(Fail<bool>("Выплата уже отправлена"));
            row.Amount = request.Amount;
            row.Status = SalaryStatus.Wait;
            row.Note = "";
            row.InvoiceId = "";
            row.Commission = 0;
            row.Queued = DateTime.Now;
            return Results.Json(Ok(true));
        }));

        app.MapPost("api/salary/Download", (DownloadRequest request, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            var session = s.Park.SalarySessions.FirstOrDefault(x => x.Id.ToString() == request.SessionId);
            var fromFile = request.Items?.Count > 0;
            var items = fromFile ? request.Items! : session?.Rows.Cast<SalaryDriverData>().ToList() ?? new();
            var period = fromFile ? "" : session?.Period ?? "";
            using var workbook = new XLWorkbook();
            var sheet = workbook.Worksheets.Add("Выплаты");
            WriteRow(sheet, 1, SalaryHeader);
            var r = 2;
            foreach (var d in items)
                WriteRow(sheet, r++, d.ApiId, d.Name, d.Amount, period, d.Phone, d.CardNumber,
                    fromFile ? "" : d.Status.ToString(), d.Note);
            var name = fromFile || session == null ? "import" : string.Concat(period.Select(c => char.IsLetterOrDigit(c) ? c : '_'));
            return Xlsx(workbook, $"salary_{name}.xlsx");
        }));

        app.MapGet("api/talnoren/GetDebitList", (string from, string to, HttpContext ctx, Store store) => store.Partner(ctx, s =>
        {
            if (!DateTime.TryParseExact(from, "ddMMyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var dtFrom)
                || !DateTime.TryParseExact(to, "ddMMyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var dtTo))
                return Results.Json(Fail<List<TalnoRenWalletHistory>>("Неверный формат даты"));
            return Results.Json(Ok(s.Park.Debits.Where(d => d.AddedOn.Date >= dtFrom && d.AddedOn.Date <= dtTo)
                .OrderByDescending(d => d.AddedOn)
                .Select(d => new TalnoRenWalletHistory
                {
                    id = d.Id, amount = d.Amount, type = d.Type, balance = d.Balance, note = d.Note, added_on = d.AddedOn,
                    clearing = new Clearing { receipt_url = d.ReceiptUrl, amount = (long)d.Amount, details = d.Note }
                }).ToList()));
        }));
    }

    /// <summary>The rows of the request's filter, newest first.</summary>
    private static List<TransactionRow> FilterTransactions(Park park, TransactionListApiRequest request) =>
        park.Transactions
            .Where(t => t.Date >= request.DtFrom && t.Date < request.DtTo)
            .Where(t => request.Type == null || t.Type == request.Type)
            .Where(t => request.Statuses == null || request.Statuses.Count == 0 || request.Statuses.Contains(t.Status))
            .Where(t =>
            {
                var driver = park.Drivers.FirstOrDefault(d => d.DriverId == t.DriverId);
                return SharedEndpoints.Matches(request.Search, driver?.Name, driver?.CarNumber, t.DriverId);
            })
            .OrderByDescending(t => t.Date).ThenByDescending(t => t.Id).ToList();

    private static TransactionListItem TransactionItem(Park park, TransactionRow t, int number)
    {
        var driver = park.Drivers.FirstOrDefault(d => d.DriverId == t.DriverId);
        return new TransactionListItem
        {
            Id = t.Id, Number = number, Date = t.Date, Name = driver?.Name ?? "", DriverId = t.DriverId, CarNumber = driver?.CarNumber ?? "",
            YandexAmount = t.YandexAmount, TalnorenAmount = t.TalnorenAmount, Type = t.Type, Commission = t.Commission,
            CommissionType = t.CommissionType, InvoiceId = t.InvoiceId, IsCanceled = t.Status == TransactionStatus.Canceled
        };
    }

    private static SalaryDriverData Payee(Park park, DriverRow d) => new()
    {
        Name = d.Name, Phone = d.Phone, ApiId = d.ApiId, UserId = d.Id, YandexId = d.DriverId,
        CardNumber = park.Cards.FirstOrDefault(c => c.DriverId == d.DriverId)?.Number ?? "", Note = "", InvoiceId = ""
    };

    private static SalaryDriverData Copy(SalaryRow x) => new()
    {
        Id = x.Id, Name = x.Name, Phone = x.Phone, ApiId = x.ApiId, UserId = x.UserId, YandexId = x.YandexId, CardNumber = x.CardNumber,
        Amount = x.Amount, Status = x.Status, Note = x.Note, IsCommissionUp = x.IsCommissionUp, Commission = x.Commission, InvoiceId = x.InvoiceId
    };

    /// <summary>
    /// The payment back end: payouts queued for <see cref="SalaryDelay"/> go to the driver's card
    /// (1% commission, taken with the amount from the deposit), or fail without a card or deposit.
    /// </summary>
    private static void PayOut(Park park)
    {
        foreach (var row in park.SalarySessions.SelectMany(x => x.Rows)
                     .Where(x => x.Status == SalaryStatus.Wait && DateTime.Now - x.Queued >= SalaryDelay))
        {
            var commission = Math.Round(row.Amount / 100);
            if (string.IsNullOrEmpty(row.CardNumber))
            {
                row.Status = SalaryStatus.Error;
                row.Note = "Карта водителя не найдена";
            }
            else if (park.Balance + park.Overdraft < row.Amount + commission)
            {
                row.Status = SalaryStatus.Error;
                row.Note = "Недостаточно средств на депозите";
            }
            else
            {
                park.Balance -= (long)(row.Amount + commission);
                row.Status = SalaryStatus.Success;
                row.Commission = commission;
                row.InvoiceId = $"sal{row.Id:00000}";
            }
        }
    }

    /// <summary>
    /// The rows of the first sheet under the header <c>Id | ФИО | Сумма | Период</c>; null for a
    /// file that is no xlsx.
    /// </summary>
    private static List<DriverExcelData>? ReadSalarySheet(byte[]? data)
    {
        if (data == null || data.Length == 0) return null;
        try
        {
            using var workbook = new XLWorkbook(new MemoryStream(data));
            var sheet = workbook.Worksheets.First();
            var rows = new List<DriverExcelData>();
            foreach (var row in sheet.RowsUsed().Where(r => r.RowNumber() > 1))
            {
                var id = row.Cell(1).GetFormattedString().Trim();
                var name = row.Cell(2).GetFormattedString().Trim();
                if (id == "" && name == "") continue;
                rows.Add(new DriverExcelData
                {
                    Id = id,
                    Name = name,
                    Amount = row.Cell(3).TryGetValue<double>(out var amount) ? amount : 0,
                    Time = row.Cell(4).GetFormattedString().Trim()
                });
            }
            return rows;
        }
        catch (Exception)
        {
            return null;
        }
    }

    private static void WriteRow(IXLWorksheet sheet, int row, params object?[] values)
    {
        for (var i = 0; i < values.Length; i++)
        {
            var cell = sheet.Cell(row, i + 1);
            switch (values[i])
            {
                case DateTime d: cell.Value = d; cell.Style.DateFormat.Format = "dd.MM.yyyy HH:mm"; break;
                case decimal m: cell.Value = m; break;
                case int n: cell.Value = n; break;
                default: cell.Value = values[i]?.ToString() ?? ""; break;
            }
        }
        if (row == 1) sheet.Row(1).Style.Font.Bold = true;
    }

    private static IResult Xlsx(XLWorkbook workbook, string fileName)
    {
        workbook.Worksheets.First().Columns().AdjustToContents();
        using var stream = new MemoryStream();
        workbook.SaveAs(stream);
        return Results.File(stream.ToArray(), XlsxMime, fileName);
    }
}

public partial class Park
{
    /// <summary>The salary payout sessions, one per loaded period.</summary>
    public List<SalarySession> SalarySessions { get; set; } = new();

    /// <summary>The service-fee debits of the park's wallet (amounts in hundredths).</summary>
    public List<DebitRow> Debits { get; set; } = new();
}

public class SalarySession
{
    public int Id { get; set; }
    public string Period { get; set; } = "";
    public DateTime Created { get; set; }
    public List<SalaryRow> Rows { get; set; } = new();
}

/// <summary>A payout of a session; <see cref="Queued"/> is when it was last put in the queue.</summary>
public class SalaryRow : SalaryDriverData
{
    public DateTime Queued { get; set; }
}

/// <summary>A service-fee debit; <see cref="Type"/> names its <c>ServiceFeeTabs</c> member.</summary>
public class DebitRow
{
    public string Id { get; set; } = "";
    public decimal Amount { get; set; }
    public string Type { get; set; } = "";
    public double Balance { get; set; }
    public string Note { get; set; } = "";
    public DateTime AddedOn { get; set; }
    public string ReceiptUrl { get; set; } = "";
}
