using AngleSharp.Dom;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using ZenreZo.Client;
using ZenreZo.Library.Enums;

namespace ZenreZo.Tests;

/// <summary>
/// Payouts through their pages: a transfer from a driver's balance to a card, the deposit top-up
/// confirmed by an SMS code, and the bank refund of a period.
/// </summary>
public class PayoutTests
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    private static async Task<(TestApp app, IRenderedComponent<App> cut)> Open(string path, Action<StubServer.Park>? change = null)
    {
        var app = new TestApp();
        change?.Invoke(app.Store.Parks[0]);
        await app.SignIn();
        app.Navigation.NavigateTo(path);
        var cut = app.Render<App>();
        return (app, cut);
    }

    /// <summary>Searches a driver on /transfer, picks it and opens the withdrawal modal.</summary>
    private static void OpenTransfer(IRenderedComponent<App> cut, string search, string card)
    {
        TestApp.Type(cut, ".ant-input-search input", search);
        TestApp.Click(cut, ".ant-input-search-button");
        TestApp.Click(cut, () => cut.FindAll(".pc-visible tr.ant-table-row").Single(r => r.TextContent.Contains(search)));
        cut.WaitForAssertion(() => Assert.False(cut.Find("button.btn-add").HasAttribute("disabled")), Wait);
        // The driver's saved cards show in the profile once loaded; the modal preselects from them.
        cut.WaitForAssertion(() => Assert.Contains(card, cut.Markup), Wait);
        TestApp.Click(cut, "button.btn-add");
    }

    /// <summary>Waits for /bank's periods with the partner's requisites (the table stops spinning) and the deposit (the transfer buttons).</summary>
    private static void BankLoaded(IRenderedComponent<App> cut) => cut.WaitForAssertion(() =>
    {
        Assert.Equal(10, cut.FindAll("article tr.ant-table-row").Count);
        Assert.Empty(cut.FindAll("article .ant-spin-spinning"));
        Assert.Contains("Перевод", cut.Find("article").TextContent);
    }, Wait);

    [Fact]
    public async Task Transfer_charges_the_driver_to_the_saved_card()
    {
        var (app, cut) = await Open("/transfer");
        using var _ = app;
        var park = app.Store.Parks[0];
        var driver = park.Drivers.Single(d => d.DriverId == "d10001");
        var deposit = park.Balance;

        OpenTransfer(cut, "Каримов", "8600000000007919");
        // The single saved card is preselected and its holder comes from the card check.
        cut.WaitForAssertion(() => Assert.Contains("ALISHER KARIMOV", cut.Find(".ant-modal").TextContent), Wait);
        TestApp.Type(cut, ".ant-modal .ant-input-number-input", "50000");
        TestApp.Click(cut, ".ant-modal button.ant-btn-primary");

        cut.WaitForAssertion(() => Assert.Contains(100000m.ToString("#,##0") + " сум", cut.Markup), Wait);
        Assert.Equal(100000m, driver.Balance);
        Assert.Equal(deposit - 50000, park.Balance);
        var row = park.Transactions.Last();
        Assert.Equal((TransactionType.Charge, "d10001", 50000m), (row.Type, row.DriverId, row.YandexAmount));

        // A second transfer in the same visit can be confirmed too.
        OpenTransfer(cut, "Рахимов", "8600000000023757");
        cut.WaitForAssertion(() => Assert.Contains("ULUGBEK RAKHIMOV", cut.Find(".ant-modal").TextContent), Wait);
        Assert.DoesNotContain("display:none", cut.Find(".ant-modal button.ant-btn-primary").GetAttribute("style") ?? "");
    }

    [Fact]
    public async Task Transfer_refuses_an_amount_above_the_balance_and_an_unknown_card()
    {
        var (app, cut) = await Open("/transfer");
        using var _ = app;
        var park = app.Store.Parks[0];
        var driver = park.Drivers.Single(d => d.DriverId == "d10003");
        var count = park.Transactions.Count;

        OpenTransfer(cut, "Рахимов", "8600000000023757");
        cut.WaitForAssertion(() => Assert.Contains("ULUGBEK RAKHIMOV", cut.Find(".ant-modal").TextContent), Wait);
        TestApp.Type(cut, ".ant-modal .ant-input-number-input", "300000");
        // The balance went down since the page loaded it.
        lock (app.Store) driver.Balance = 200000;
        TestApp.Click(cut, ".ant-modal button.ant-btn-primary");
        cut.WaitForAssertion(() => Assert.Contains("Сумма должна быть от 1 000 до", cut.Markup), Wait);
        // The refused charge reloads the driver, with the balance of now.
        cut.WaitForAssertion(() => Assert.Equal(200000m.ToString("#,##0"), cut.Find(".transfer-value.mt-4 span").TextContent), Wait);

        TestApp.Type(cut, ".ant-modal input.ant-input", "8600 9999 9999 9999");
        TestApp.Click(cut, ".ant-modal button.ant-btn-primary");
        cut.WaitForAssertion(() => Assert.Contains("Карта не найдена", cut.Markup), Wait);

        Assert.Equal(200000m, driver.Balance);
        Assert.Equal(count, park.Transactions.Count);

        // A charge that throws (the stand-in fails after taking the amount) ends the wait as a
        // refused one does.
        lock (app.Store) park.Transactions = null!;
        TestApp.Type(cut, ".ant-modal input.ant-input", "8600 0000 0002 3757");
        TestApp.Type(cut, ".ant-modal .ant-input-number-input", "1000");
        TestApp.Click(cut, ".ant-modal button.ant-btn-primary");
        cut.WaitForAssertion(() =>
        {
            Assert.Equal(199000m, driver.Balance);
            Assert.Empty(cut.FindAll(".loader"));
            Assert.Contains("Unexpected character", cut.Markup);
        }, Wait);
    }

    [Fact]
    public async Task Deposit_top_up_is_confirmed_by_the_sms_code_and_raises_the_top_bar_deposit()
    {
        var (app, cut) = await Open("/payment_deposit");
        using var _ = app;
        var park = app.Store.Parks[0];
        var deposit = park.Balance;

        // The page shows the deposit once it has loaded the partner.
        cut.WaitForAssertion(() => Assert.Contains(deposit.ToString("#,##0") + " сум", cut.Find("article").TextContent), Wait);
        TestApp.Type(cut, "article input.ant-input", "8600 1234 5678 1234");
        TestApp.Type(cut, () => cut.FindAll("article input.ant-input")[1], "05/28");
        TestApp.Type(cut, "article .ant-input-number-input", "2000000");
        TestApp.Click(cut, "article button.btn-add");
        cut.WaitForAssertion(() => Assert.Contains("***4567", cut.Markup), Wait);
        var fill = park.PendingFills.Single();

        TestApp.Type(cut, () => cut.FindAll("article input.ant-input")[2], "000000");
        TestApp.Click(cut, "article button.btn-add");
        cut.WaitForAssertion(() => Assert.Contains("Неверный код подтверждения", cut.Markup), Wait);
        Assert.Equal(deposit, park.Balance);

        TestApp.Type(cut, () => cut.FindAll("article input.ant-input")[2], fill.Code);
        TestApp.Click(cut, "article button.btn-add");
        cut.WaitForAssertion(() => Assert.Contains("Депозит: " + (deposit + 2000000).ToString("#,##0"), string.Concat(cut.Nodes.Select(n => n.TextContent))), Wait);
        Assert.Equal(deposit + 2000000, park.Balance);
        Assert.Equal(2000000m, park.Wallets.Last().AmountValue);
        Assert.Empty(park.PendingFills);
    }

    [Fact]
    public async Task Bank_refund_shows_the_period_transactions_and_sends_the_amount()
    {
        var (app, cut) = await Open("/bank");
        using var _ = app;
        var park = app.Store.Parks[0];
        var deposit = park.Balance;

        BankLoaded(cut);
        // The newest periods come first; the one holding the seeded transactions of 19 November.
        var day = app.Seeded(2026, 11, 19);
        var periods = park.BankPeriods.OrderByDescending(p => p.DateFrom).ToList();
        var index = periods.FindIndex(p => p.DateFrom <= day && day <= p.DateTo);
        var period = periods[index];
        IElement Button(string text) => cut.FindAll("article tr.ant-table-row")[index].QuerySelectorAll("button").Single(b => b.TextContent.Contains(text));
        TestApp.Click(cut, () => Button("Транзакции"));
        var inPeriod = park.Transactions.First(t => t.Date >= period.DateFrom && t.Date <= period.DateTo);
        cut.WaitForAssertion(() => Assert.Contains(inPeriod.Description, cut.Markup), Wait);

        TestApp.Click(cut, () => Button("Перевод"));
        cut.WaitForAssertion(() => Assert.Contains("Подтвердить и перечислить", cut.Markup), Wait);
        // At most what is still owed can be entered.
        Assert.Equal(period.Amount - period.Payed, cut.FindComponent<AntDesign.InputNumber<long>>().Instance.Max);
        TestApp.Click(cut, () => cut.FindAll("button").Single(b => b.TextContent.Contains("Подтвердить и перечислить")));

        cut.WaitForAssertion(() => Assert.Equal(BankTransactionStatus.Processing, period.Status), Wait);
        Assert.Equal(period.Amount, period.Payed);
        Assert.Equal(deposit - (long)Math.Ceiling(period.Amount * 1.008m), park.Balance);
        // The reloaded list shows the send date of the period.
        cut.WaitForAssertion(() => Assert.Contains(period.SendDate!.Value.ToString("dd.MM.yyyy"), cut.FindAll("article tr.ant-table-row")[index].TextContent), Wait);
        Assert.Contains("В обработке", cut.FindAll("article tr.ant-table-row")[index].TextContent);
        TestApp.Click(cut, ".ant-pagination-item-2");
        var oldest = park.BankPeriods.OrderBy(p => p.DateFrom).First();
        cut.WaitForAssertion(() => Assert.Contains(oldest.DateFrom.ToString("dd MMM yyyy"), cut.Markup), Wait);
    }

    [Fact]
    public async Task Deposit_history_modal_stops_loading_when_the_wallets_fail()
    {
        var (app, cut) = await Open("/transactions", p => p.Wallets = null!);
        using var _ = app;

        // The top bar's deposit opens the admin's list of deposit moves.
        TestApp.Click(cut, () => cut.FindAll("div").First(d => d.HasAttribute("blazor:onclick") && d.TextContent.StartsWith("Депозит:")));
        cut.WaitForAssertion(() => Assert.Contains("Дата", cut.Find(".ant-modal .ant-table").TextContent), Wait);
        cut.WaitForAssertion(() =>
        {
            Assert.Empty(cut.FindAll(".ant-modal .ant-spin-spinning"));
            Assert.Contains("Unexpected character", cut.Markup);
        }, Wait);
    }

    [Fact]
    public async Task Bank_refund_is_not_sent_without_the_company_requisites()
    {
        var (app, cut) = await Open("/bank", p => p.Partner.BankData.CompanyUuid = "");
        using var _ = app;
        var park = app.Store.Parks[0];

        BankLoaded(cut);
        TestApp.Click(cut, () => cut.FindAll("article tr.ant-table-row")[1].QuerySelectorAll("button").Single(b => b.TextContent.Contains("Перевод")));
        cut.WaitForAssertion(() => Assert.Contains("Подтвердить и перечислить", cut.Markup), Wait);
        TestApp.Click(cut, () => cut.FindAll("button").Single(b => b.TextContent.Contains("Подтвердить и перечислить")));

        cut.WaitForAssertion(() => Assert.Contains("Реквизиты не настроен", cut.Markup), Wait);
        Assert.All(park.BankPeriods.Where(p => p.Id > 9), p => Assert.Equal(BankTransactionStatus.New, p.Status));
    }
}

