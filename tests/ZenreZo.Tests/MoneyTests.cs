/*
 * bUnit tests of the money pages (transactions, salary upload and history, debit history), each
 * rendered on its own rather than inside App. Open signs in, builds a MainLayout that carries the
 * user from GetMe, cascades it to the page and renders an AntContainer beside it so that notices
 * can be asserted on its markup. The tests act by clicking buttons by their text or by raising a
 * component's ValueChanged through the dispatcher. They read results from the table, from
 * app.Store, or from the downloadBase64File calls recorded in app.Browser. Each test disposes the
 * TestApp it gets from Open through a using declaration.
 */
using AntDesign;
using Bunit;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using ZenreZo.Client;
using ZenreZo.Client.Pages.ChargePages;
using ZenreZo.Client.Pages.ServiceFees;
using ZenreZo.Client.Pages.Transactions;
using ZenreZo.Client.Services.AppApi;
using ZenreZo.Library.Enums;
using ZenreZo.Library.Models.ApiModels.Salaries;
using ZenreZo.Library.Models.ApiModels.SelectModels;

namespace ZenreZo.Tests;

/// <summary>The transactions page, the salary payout file and the debit history, against the stand-in.</summary>
public class MoneyTests
{
    /// <summary>
    /// Upper bound for every WaitForAssertion here and for the polling in Eventually.
    /// </summary>
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(15);
    /// <summary>
    /// Resolved three folders up from the test output folder, which is expected to be the project
    /// folder holding Data.
    /// </summary>
    private static readonly string SamplePath = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "Data", "salary-sample.xlsx"));

    /// <summary>
    /// Signs in and renders the page under the layout's cascaded user, with the container the
    /// notifications open in.
    /// </summary>
    private static async Task<(TestApp app, IRenderedComponent<TPage> cut, IRenderedComponent<AntContainer> notices)> Open<TPage>(string login = "director", string password = "director123")
        where TPage : IComponent
    {
        // The caller owns and disposes the app; it is not wrapped in using here because it is
        // returned.
        var app = new TestApp();
        await app.SignIn(login, password);
        // The layout is never rendered; it only serves as the cascading value the pages read the
        // user from, so role-dependent parts follow the login.
        var layout = new MainLayout { userData = (await app.Services.GetRequiredService<AppApiService>().GetMe()).Data };
        // Notices render into this separate container, so tests assert on its markup and not on
        // the page's.
        var notices = app.Render<AntContainer>();
        return (app, app.Render<TPage>(p => p.AddCascadingValue(layout)), notices);
    }

    /// <summary>
    /// First throws when no button contains the text.
    /// </summary>
    private static void Click(IRenderedComponent<IComponent> cut, string text) =>
        TestApp.Click(cut, () => cut.FindAll("button").First(b => b.TextContent.Contains(text)));

    /// <summary>
    /// Counts only rendered rows, which means the current page of a paged table.
    /// </summary>
    private static int Rows(IRenderedComponent<IComponent> cut) => cut.FindAll("tr.ant-table-row").Count;

    /// <summary>The rows the salary page hands its table (the import table is virtualized).</summary>
    private static int Payees(IRenderedComponent<IComponent> cut) =>
        cut.FindComponent<Table<SalaryDriverData>>().Instance.DataSource.Count();

    /// <summary>Waits for what changes without a render, such as a download or the server's state.</summary>
    private static async Task Eventually(Func<bool> condition)
    {
        // Polls every 100 ms and fails with "timed out" once 15 s pass while the condition is
        // still false; a condition that is already true returns without any delay.
        for (var end = DateTime.Now + Timeout; !condition(); await Task.Delay(100))
            Assert.True(DateTime.Now < end, "timed out");
    }

    /// <summary>The file the page last handed to <c>downloadBase64File</c>: its name and its first sheet.</summary>
    private static (string name, IXLWorksheet sheet) Downloaded(TestApp app)
    {
        // Args[1] is the Base64 file content and Args[2] the file name, in the order the page
        // passes them; Last takes the most recent download.
        var call = app.Browser.Calls.Last(c => c.Name == "downloadBase64File");
        // Only the first worksheet is returned to the caller.
        var workbook = new XLWorkbook(new MemoryStream(Convert.FromBase64String((string)call.Args[1]!)));
        return ((string)call.Args[2]!, workbook.Worksheets.First());
    }

    /// <summary>
    /// Builds a workbook in the salary import layout: a header row, then one row per (id, amount)
    /// with a generated name and the same period on every row; for example, one tuple ("101", 1000)
    /// gives row 2 holding 101, "Водитель 101", 1000 and the period.
    /// </summary>
    private static byte[] SalarySheet(string period, params (string id, double amount)[] rows)
    {
        using var workbook = new XLWorkbook();
        var sheet = workbook.Worksheets.Add("Выплаты");
        sheet.Cell(1, 1).Value = "Id"; sheet.Cell(1, 2).Value = "ФИО"; sheet.Cell(1, 3).Value = "Сумма"; sheet.Cell(1, 4).Value = "Период";
        for (var i = 0; i < rows.Length; i++)
        {
            sheet.Cell(i + 2, 1).Value = rows[i].id; sheet.Cell(i + 2, 2).Value = "Водитель " + rows[i].id;
            sheet.Cell(i + 2, 3).Value = rows[i].amount; sheet.Cell(i + 2, 4).Value = period;
        }
        // Saving into a MemoryStream and returning ToArray gives the bytes that Upload hands to
        // InputFile.
        using var stream = new MemoryStream();
        workbook.SaveAs(stream);
        return stream.ToArray();
    }

    /// <summary>
    /// The upload is always named salary.xlsx, whatever the bytes hold.
    /// </summary>
    private static void Upload(IRenderedComponent<IComponent> cut, byte[] file) =>
        cut.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(file, "salary.xlsx"));

    /// <summary>
    /// Finds the first Select whose Placeholder matches and raises its ValueChanged with the value,
    /// as a user's choice would, without opening the dropdown.
    /// </summary>
    private static Task Pick(IRenderedComponent<IComponent> cut, string placeholder, string value) =>
        cut.InvokeAsync(() => cut.FindComponents<Select<string, IdNameModel>>().First(s => s.Instance.Placeholder == placeholder)
            .Instance.ValueChanged.InvokeAsync(value));

    /// <summary>
    /// Always sets the first RangePicker on the page to the from–to pair.
    /// </summary>
    private static Task SetRange(IRenderedComponent<IComponent> cut, DateTime from, DateTime to) =>
        cut.InvokeAsync(() => cut.FindComponents<RangePicker<DateTime?[]>>()[0].Instance.ValueChanged.InvokeAsync(new DateTime?[] { from, to }));

    [Fact]
    public async Task Transactions_are_listed_filtered_and_summed_for_the_chosen_range()
    {
        var (app, cut, _) = await Open<TransactionPage>();
        using var disposeApp = app;
        cut.WaitForAssertion(() => Assert.Contains("Обновить", cut.Markup), Timeout);

        // The range is set before the refresh click, since the list is loaded on that click.
        await SetRange(cut, app.Seeded(2026, 12, 1), app.Seeded(2026, 12, 15));
        Click(cut, "Обновить");
        // 18 rows in the range, 10 on the first page; charges (Charge) 860 000, payments 1 115 000.
        cut.WaitForAssertion(() => Assert.Equal(10, Rows(cut)), Timeout);
        // The expected totals use the same format string, so the assertion does not depend on the
        // culture's group separator.
        Assert.Contains("+ " + 860000m.ToString("#,##0.00"), cut.Markup);
        Assert.Contains("- " + 1115000m.ToString("#,##0.00"), cut.Markup);
        // Two of the rows on the first page carry the danger class.
        Assert.Equal(2, cut.FindAll("tr.ant-table-row.danger").Count);
        Assert.Contains("Депозит: ", cut.Markup);
        // The count card shows a whole number, not a money amount with decimals.
        Assert.DoesNotContain(".00", cut.FindAll(".o-card").Single(c => c.TextContent.Contains("Количество")).TextContent);

        // A filter chosen on page 2 starts again from page 1.
        TestApp.Click(cut, ".ant-pagination-item-2");
        // Page 2 holds the remaining 8 of the 18 rows.
        cut.WaitForAssertion(() => Assert.Equal(8, Rows(cut)), Timeout);
        // The first Select is the type filter; it is set to ByYandexCanceled by its numeric value
        // as a string.
        await cut.InvokeAsync(() => cut.FindComponents<Select<string, IdNameModel>>()[0].Instance
            .ValueChanged.InvokeAsync(((int)TransactionType.ByYandexCanceled).ToString()));
        Click(cut, "Обновить");
        cut.WaitForAssertion(() => Assert.Equal(2, Rows(cut)), Timeout);
        Assert.Equal(2, cut.FindAll("tr.ant-table-row.danger").Count);
        // The two cancelled rows total 60 000 on the payment side.
        Assert.Contains("- " + 60000m.ToString("#,##0.00"), cut.Markup);

        // A search then narrows the filtered list to a single row.
        await cut.InvokeAsync(() => cut.FindComponents<Client.Components.SearchControl>()[0].Instance.OnSearch!("Мирзаев"));
        cut.WaitForAssertion(() => Assert.Equal(1, Rows(cut)), Timeout);
        Assert.Contains("Мирзаев Зафар", cut.Find("tr.ant-table-row").TextContent);
    }

    [Fact]
    public async Task Transactions_hide_the_deposit_from_a_user_without_its_role()
    {
        var (app, cut, _) = await Open<TransactionPage>("operator", "operator123");
        using var disposeApp = app;
        // Neither the desktop nor the mobile block shows the deposit.
        cut.WaitForAssertion(() => Assert.Contains("Обновить", cut.Markup), Timeout);
        Assert.DoesNotContain("Депозит", cut.Markup);
    }

    [Fact]
    public async Task Transactions_export_downloads_the_ranges_rows_as_xlsx()
    {
        var (app, cut, _) = await Open<TransactionPage>();
        using var disposeApp = app;
        cut.WaitForAssertion(() => Assert.Contains("Экспорт в Excel", cut.Markup), Timeout);

        // The file name is built from these bounds in yyyyMMdd form.
        var (from, to) = (app.Seeded(2026, 11, 1), app.Seeded(2026, 11, 8));
        await SetRange(cut, from, to);
        Click(cut, "Экспорт в Excel");

        // The download goes through JS interop without any render, so it is awaited with
        // Eventually rather than WaitForAssertion.
        await Eventually(() => app.Browser.Calls.Any(c => c.Name == "downloadBase64File"));
        var (name, sheet) = Downloaded(app);
        Assert.Equal($"transactions_{from:yyyyMMdd}_{to:yyyyMMdd}.xlsx", name);
        // The expected count takes from as inclusive and to as exclusive; one header row is added,
        // so the last used row number is the count + 1.
        var expected = app.Store.Parks[0].Transactions.Count(t => t.Date >= from && t.Date < to);
        Assert.Equal(expected + 1, sheet.LastRowUsed()!.RowNumber());
        Assert.Equal("Водитель", sheet.Cell(1, 3).GetString());
    }

    [Fact]
    public async Task Salary_file_is_matched_with_the_drivers_and_sent_as_a_new_session()
    {
        var (app, cut, notices) = await Open<UploadDriverBalancePage>();
        using var disposeApp = app;
        // Nine payable drivers are listed before any upload.
        cut.WaitForAssertion(() => Assert.Equal(9, Payees(cut)), Timeout);

        Upload(cut, File.ReadAllBytes(SamplePath));
        // 102 is no payable driver (no card) and comes from NotFoundData; 999 is unknown.
        cut.WaitForAssertion(() => Assert.Equal(10, Payees(cut)), Timeout);
        Assert.Contains("(7 шт.)", cut.Markup);
        // The driver named twice in the file shows once, with the first row's amount.
        Assert.Equal(300000m, cut.FindComponent<Table<SalaryDriverData>>().Instance.DataSource.Single(d => d.ApiId == "113").Amount);

        Click(cut, "Подтвердить");
        cut.WaitForAssertion(() => Assert.Contains("Ожидание: <span style=\"font-weight:600;\">5</span>", cut.Markup), Timeout);
        var session = app.Store.Parks[0].SalarySessions.Last();
        // The session's period comes from the period column of the uploaded file.
        Assert.Equal("01.12.2026-15.12.2026", session.Period);
        // Each driver is paid once, the amount the table showed.
        Assert.Equal(new[] { 900000m, 650000m, 400000m, 300000m, 500000m }, session.Rows.Select(r => r.Amount));
        // Every new row starts in the Wait status.
        Assert.All(session.Rows, r => Assert.Equal(SalaryStatus.Wait, r.Status));
    }

    [Fact]
    public async Task Salary_import_refuses_a_file_without_period_an_already_loaded_period_and_an_oversize_file()
    {
        var (app, cut, notices) = await Open<UploadDriverBalancePage>();
        using var disposeApp = app;
        cut.WaitForAssertion(() => Assert.Equal(9, Payees(cut)), Timeout);

        // A sheet with an empty period is refused with the missing-period notice.
        Upload(cut, SalarySheet("", ("101", 1000)));
        cut.WaitForAssertion(() => Assert.Contains("Период выплаты не указан", notices.Markup), Timeout);

        // A period that already has a session in the store is refused as already loaded.
        Upload(cut, SalarySheet("01.11.2026-15.11.2026", ("101", 1000)));
        cut.WaitForAssertion(() => Assert.Contains("уже быль загружен", notices.Markup), Timeout);

        // 600 000 zero bytes are not a workbook, and the upload is refused with the file-analysis
        // error.
        Upload(cut, new byte[600_000]);
        cut.WaitForAssertion(() => Assert.Contains("Произошла ошибка при анализе файла.", notices.Markup), Timeout);

        // None of the three uploads offers a confirm button, and the store still holds only its
        // one session.
        Assert.DoesNotContain(cut.FindAll("button"), b => b.TextContent.Contains("Подтвердить"));
        Assert.Single(app.Store.Parks[0].SalarySessions);
    }

    [Fact]
    public async Task Salary_history_counts_filters_and_resends_a_failed_row()
    {
        var (app, cut, notices) = await Open<UploadDriverBalancePage>();
        using var disposeApp = app;
        cut.WaitForAssertion(() => Assert.Equal(9, Payees(cut)), Timeout);

        // Choosing History in the type select switches the table to the saved session's five rows,
        // with a count shown for each status.
        await Pick(cut, "Тип", "History");
        cut.WaitForAssertion(() => Assert.Contains("Отменен: <span style=\"font-weight:600;\">1</span>", cut.Markup), Timeout);
        Assert.Equal(5, Payees(cut));
        Assert.Contains("Ошибка: <span style=\"font-weight:600;\">1</span>", cut.Markup);
        // In history, a driver's name links to their profile.
        Assert.Contains("href=\"/driver/1\"", cut.Markup);

        // Filtering by the Error status leaves only the one failed row.
        await Pick(cut, "Статус отправки", ((int)SalaryStatus.Error).ToString());
        cut.WaitForAssertion(() => Assert.Equal(1, Payees(cut)), Timeout);

        // The resend changes the row only on the server, setting it back to Wait and clearing its
        // note, so the store is polled instead of the markup.
        Click(cut, "Заново");
        var row = app.Store.Parks[0].SalarySessions[0].Rows.Single(r => r.Id == 4);
        await Eventually(() => row.Status == SalaryStatus.Wait);
        Assert.Equal("", row.Note);
    }

    [Fact]
    public async Task Salary_export_downloads_the_imported_rows_and_a_history_session()
    {
        var (app, cut, notices) = await Open<UploadDriverBalancePage>();
        using var disposeApp = app;
        cut.WaitForAssertion(() => Assert.Equal(9, Payees(cut)), Timeout);

        // In the import view the export holds a header plus 9 rows, under the same four headings
        // as the import layout.
        Click(cut, "Экспорт в Excel");
        await Eventually(() => app.Browser.Calls.Any(c => c.Name == "downloadBase64File"));
        var (name, sheet) = Downloaded(app);
        Assert.Equal("salary_import.xlsx", name);
        Assert.Equal(10, sheet.LastRowUsed()!.RowNumber());
        Assert.Equal(new[] { "Id", "ФИО", "Сумма", "Период" }, Enumerable.Range(1, 4).Select(i => sheet.Cell(1, i).GetString()));

        // In history the file is named after the session's period, with its dots and dash replaced
        // by underscores, and holds a header plus 5 rows.
        await Pick(cut, "Тип", "History");
        cut.WaitForAssertion(() => Assert.Equal(5, Payees(cut)), Timeout);
        Click(cut, "Экспорт в Excel");
        // Waits for the second call so that Downloaded reads the new file and not the first.
        await Eventually(() => app.Browser.Calls.Count(c => c.Name == "downloadBase64File") == 2);
        (name, sheet) = Downloaded(app);
        Assert.Equal("salary_01_11_2026_15_11_2026.xlsx", name);
        Assert.Equal(6, sheet.LastRowUsed()!.RowNumber());
        Assert.Equal("01.11.2026-15.11.2026", sheet.Cell(2, 4).GetString());
    }

    [Fact]
    public async Task Debit_history_follows_the_month_and_the_tabs_and_lists_the_deposit_fills()
    {
        var (app, cut, _) = await Open<DebitHistoryPage>();
        using var disposeApp = app;
        cut.WaitForAssertion(() => Assert.Contains("История списания за услуги", cut.Markup), Timeout);
        // Month sets the DatePicker's value through ValueChanged, as a pick in the picker would.
        Task Month(DateTime date) => cut.InvokeAsync(() => cut.FindComponent<DatePicker<DateTime>>().Instance.ValueChanged.InvokeAsync(date));

        // Day formats a seeded day as the page prints dates, dd MMM yyyy in the current culture.
        string Day(int year, int month, int day) => app.Seeded(year, month, day).ToString("dd MMM yyyy");
        await Month(app.Seeded(2026, 12, 14));
        cut.WaitForAssertion(() => Assert.Contains(Day(2026, 12, 10), cut.Markup), Timeout);
        // A month typed in the picker comes on its first day; the whole month is listed and summed.
        await Month(app.Seeded(2026, 3, 1));
        // Switching the month replaces the list, so the earlier month's day disappears.
        cut.WaitForAssertion(() => Assert.DoesNotContain(Day(2026, 12, 10), cut.Markup), Timeout);
        Assert.Contains(Day(2026, 3, 10), cut.Markup);
        Assert.DoesNotContain(Day(2026, 4, 5), cut.Markup);
        // March: registrations 125 000, the subscription paid through the bank 1 200 000.
        Assert.Contains(125000m.ToString("#,##0") + " UZS", cut.Markup);
        // The larger total is the sum of both: 125 000 + 1 200 000 = 1 325 000.
        Assert.Contains(1325000m.ToString("#,##0") + " UZS", cut.Markup);

        // The bank tab lists one row for that month.
        TestApp.Click(cut, () => cut.FindAll(".my-tab-item").First(t => t.TextContent.Contains("Через банк")));
        cut.WaitForAssertion(() => Assert.Equal(1, Rows(cut)), Timeout);
        Assert.Contains(Day(2026, 3, 7), cut.Find("tr.ant-table-row").TextContent);

        // The deposit tab lists three fills, the first row being a deposit fill.
        TestApp.Click(cut, () => cut.FindAll(".my-tab-item").First(t => t.TextContent.Contains("История пополнения депозита")));
        cut.WaitForAssertion(() => Assert.Equal(3, Rows(cut)), Timeout);
        Assert.Contains("Пополнение депозита", cut.Find("tr.ant-table-row").TextContent);
    }

    [Fact]
    public async Task Debit_history_stops_loading_when_the_list_fails()
    {
        var (app, cut, notices) = await Open<DebitHistoryPage>();
        using var disposeApp = app;
        // Waits for a first successful load so that the later spinner check concerns only the
        // failed request.
        cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll("tr.ant-table-row")), Timeout);

        // The stand-in fails the next list: the error shows and the table stops spinning.
        lock (app.Store) app.Store.Parks[0].Debits = null!;
        // Changing the month sends a new list request, which fails.
        await cut.InvokeAsync(() => cut.FindComponent<DatePicker<DateTime>>().Instance.ValueChanged.InvokeAsync(app.Seeded(2026, 3, 1)));
        // The error is checked on the notices container, where notices render, not on the page.
        notices.WaitForAssertion(() => Assert.Contains("Ошибка", notices.Markup), Timeout);
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".ant-spin-spinning")), Timeout);
    }
}

