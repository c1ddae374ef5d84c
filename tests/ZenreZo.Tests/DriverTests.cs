using Bunit;
using Microsoft.Extensions.DependencyInjection;
using ZenreZo.Client;
using ZenreZo.Client.Components;
using ZenreZo.Client.Pages.Drivers;
using ZenreZo.Client.Pages.Drivers.Components;
using ZenreZo.Library.Enums;
using ZenreZo.StubServer;

namespace ZenreZo.Tests;

public class DriverTests
{
    private static IRenderedComponent<App> Open(TestApp app, string path = "/", string login = "director", string password = "director123")
    {
        app.SignIn(login, password).GetAwaiter().GetResult();
        app.Navigation.NavigateTo(path);
        return app.Render<App>();
    }

    private static DriverRow Driver(TestApp app, int id) => app.Store.Parks.Single(p => p.Domain == "park1").Drivers.Single(d => d.Id == id);

    private static AngleSharp.Dom.IElement Row(IRenderedComponent<App> cut, string name) =>
        cut.FindAll("tr.ant-table-row").Single(r => r.TextContent.Contains(name));

    /// <summary>Waits for the assertion, then until the page stops rendering, so clicks meet the final handlers.</summary>
    private static void Settled(IRenderedComponent<App> cut, Action assertion)
    {
        cut.WaitForAssertion(assertion);
        for (var last = ""; last != cut.Markup; Thread.Sleep(1000))
            last = cut.Markup;
    }

    /// <summary>
    /// Opens the inactive tab and picks the date 30 days before the seed's day, as the tab's own
    /// default does on the day the seed was written.
    /// </summary>
    private static void OpenInactive(TestApp app, IRenderedComponent<App> cut)
    {
        cut.FindAll("div").First(d => d.TextContent == "Не активные").Click();
        Settled(cut, () => cut.FindComponent<InActiveDriversListPage>());
        cut.InvokeAsync(() => cut.FindComponent<InActiveDriversListPage>().Instance.ActiveDateChanged(app.Seeded(2026, 11, 14)));
    }

    private static bool Locked(IRenderedComponent<App> cut, string name) =>
        Row(cut, name).QuerySelectorAll("td")[6].InnerHtml.Contains("#F5222D");

    /// <summary>Types as a user does: AntDesign inputs take the value on input, then on change.</summary>
    private static void Type(Func<AngleSharp.Dom.IElement> input, string value)
    {
        input().Input(value);
        input().Change(value);
    }

    [Fact]
    public void Bot_drivers_are_listed_by_page_and_narrowed_by_search_and_filters()
    {
        using var app = new TestApp();
        var cut = Open(app);

        Settled(cut, () => Assert.Contains("12 из 14", cut.Markup));
        Assert.Equal(10, cut.FindAll("tr.ant-table-row").Count);
        cut.Find("a[href='/driver/1']");

        cut.Find(".ant-pagination-item-2").Click();
        Settled(cut, () => Assert.Equal(2, cut.FindAll("tr.ant-table-row").Count));
        Assert.StartsWith("11", Row(cut, "Абдуллаев").TextContent.Trim());

        cut.InvokeAsync(() => cut.FindComponent<SearchControl>().Instance.OnSearch!("Азимов"));
        Settled(cut, () => Assert.Contains("1 из 14", cut.Markup));
        Assert.Contains("Только комитент (1)", cut.Markup);

        cut.InvokeAsync(() => cut.FindComponent<SearchControl>().Instance.OnSearch!(""));
        Settled(cut, () => Assert.Contains("12 из 14", cut.Markup));
        cut.FindAll("div.d-flex.align-items-center").First(d => d.TextContent.Contains("Только самозанятый")).Click();
        cut.WaitForAssertion(() => Assert.Contains("4 из 14", cut.Markup));
        Assert.Equal(4, cut.FindAll("tr.ant-table-row").Count);
    }

    [Fact]
    public void A_fine_in_range_is_saved_and_one_out_of_range_is_refused()
    {
        using var app = new TestApp();
        var cut = Open(app);
        Settled(cut, () => Row(cut, "Каримов"));

        Row(cut, "Каримов").QuerySelectorAll(".editable-cell-value-wrap")[1].Click();
        Type(() => Row(cut, "Каримов").QuerySelector("input")!, "25");
        Row(cut, "Каримов").QuerySelector("input")!.Blur();
        cut.WaitForAssertion(() => Assert.Equal(25, Driver(app, 1).FinePercent));

        Row(cut, "Юсупов").QuerySelectorAll(".editable-cell-value-wrap")[1].Click();
        Type(() => Row(cut, "Юсупов").QuerySelector("input")!, "150");
        Row(cut, "Юсупов").QuerySelector("input")!.Blur();
        cut.WaitForAssertion(() => Assert.Contains("5 %", Row(cut, "Юсупов").TextContent));
        Assert.Equal(5, Driver(app, 2).FinePercent);

        var reloaded = app.Render<App>();
        reloaded.WaitForAssertion(() => Assert.Contains("25 %", Row(reloaded, "Каримов").TextContent));
    }

    [Fact]
    public void An_ApiId_is_saved_trimmed_and_a_duplicate_is_refused()
    {
        using var app = new TestApp();
        var cut = Open(app);
        Settled(cut, () => Row(cut, "Турсунов"));

        Row(cut, "Турсунов").QuerySelectorAll(".editable-cell-value-wrap")[0].Click();
        Type(() => Row(cut, "Турсунов").QuerySelector("input")!, " 404 ");
        Row(cut, "Турсунов").QuerySelector("input")!.Blur();
        Settled(cut, () => Assert.Equal("404", Driver(app, 4).ApiId));

        Row(cut, "Мирзаев").QuerySelectorAll(".editable-cell-value-wrap")[0].Click();
        Type(() => Row(cut, "Мирзаев").QuerySelector("input")!, "101");
        Row(cut, "Мирзаев").QuerySelector("input")!.Blur();
        cut.WaitForAssertion(() => Assert.Contains("уже у другого водителя", cut.Markup));
        Assert.Equal("", Driver(app, 8).ApiId);
    }

    [Fact]
    public void The_lock_toggle_is_saved_and_a_refused_one_is_reported()
    {
        using var app = new TestApp();
        var cut = Open(app);
        Settled(cut, () => Row(cut, "Каримов"));

        Row(cut, "Каримов").QuerySelectorAll("td")[6].QuerySelector("div")!.Click();
        Settled(cut, () => Assert.True(Driver(app, 1).IsChargeLocked));
        Assert.True(Locked(cut, "Каримов"));

        // The server no longer knows the driver under this id, so it refuses the next change.
        Driver(app, 2).DriverId = "gone";
        Row(cut, "Юсупов").QuerySelectorAll("td")[6].QuerySelector("div")!.Click();
        cut.WaitForAssertion(() => Assert.Contains("Водитель не найден", cut.Markup));
    }

    [Fact]
    public void The_no_bot_tab_lists_the_drivers_outside_the_bot_with_their_fleet_link()
    {
        using var app = new TestApp();
        var cut = Open(app);
        Settled(cut, () => Assert.Contains("12 из 14", cut.Markup));

        cut.FindAll("div").First(d => d.TextContent == "Нет в боте").Click();

        cut.WaitForAssertion(() => Assert.Contains("Все - 2", cut.Markup));
        Assert.Contains("Саидов Иброхим", cut.Markup);
        Assert.Contains("https://fleet.yandex.ru/drivers/d10006/details", cut.Markup);
        Assert.DoesNotContain("Каримов", cut.Markup);
    }

    [Fact]
    public void Inactive_drivers_follow_the_date_and_the_status_changer_saves_status_and_comment()
    {
        using var app = new TestApp();
        var cut = Open(app);
        Settled(cut, () => Assert.Contains("12 из 14", cut.Markup));

        OpenInactive(app, cut);
        Settled(cut, () => Assert.Contains("Все - 6", cut.Markup));
        Assert.Contains("#1890FF", Row(cut, "Каримов").InnerHtml);
        cut.InvokeAsync(() => cut.FindComponent<InActiveDriversListPage>().Instance.ActiveDateChanged(app.Seeded(2026, 11, 5)));
        Settled(cut, () => Assert.Contains("Все - 4", cut.Markup));

        Row(cut, "Турсунов").Click();
        var changer = cut.FindComponent<DriverStatusChanger>();
        changer.Instance.selectedProfile!.Status = YandexDriverStatus.OPEN;
        Type(() => changer.Find("textarea"), "Выйдет завтра");
        changer.Find("button").Click();

        cut.WaitForAssertion(() => Assert.Contains("Выйдет завтра", Row(cut, "Турсунов").TextContent));
        Assert.Equal((YandexDriverStatus.OPEN, "Выйдет завтра"), (Driver(app, 4).Status, Driver(app, 4).Comment));
        Assert.Contains("Открыт", Row(cut, "Турсунов").TextContent);
        Assert.Empty(cut.FindComponents<DriverStatusChanger>());
    }

    [Fact]
    public void Closing_the_status_changer_unsaved_leaves_the_row_as_it_was()
    {
        using var app = new TestApp();
        var cut = Open(app);
        Settled(cut, () => Assert.Contains("12 из 14", cut.Markup));
        OpenInactive(app, cut);
        Settled(cut, () => Row(cut, "Турсунов"));

        Row(cut, "Турсунов").Click();
        var changer = cut.FindComponent<DriverStatusChanger>();
        changer.Instance.selectedProfile!.Status = YandexDriverStatus.REJECTED;
        Type(() => changer.Find("textarea"), "черновик");
        changer.Find(".ant-modal-title div[style*='cursor']").Click();

        cut.WaitForAssertion(() => Assert.Empty(cut.FindComponents<DriverStatusChanger>()));
        Assert.Contains("Предупреждение", Row(cut, "Турсунов").TextContent);
        Assert.DoesNotContain("черновик", cut.Markup);
        Assert.Equal(YandexDriverStatus.WARNINGS, Driver(app, 4).Status);
    }

    [Fact]
    public void The_profile_shows_the_driver_and_a_balance_period_opens_its_fleet_transactions()
    {
        using var app = new TestApp();
        var cut = Open(app, "/driver/1");

        Settled(cut, () => Assert.Contains("Каримов Алишер", cut.Markup));
        Assert.Contains("01A100AB", cut.Markup);
        Assert.Equal(3, cut.FindAll("tr.ant-table-row").Count);

        cut.FindAll("div.filter-item").Single(d => d.TextContent == "Баланс инфо").Click();
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("tr.ant-table-row").Count));
        cut.FindAll("tr.ant-table-row")[0].Click();

        cut.WaitForAssertion(() => Assert.Contains("Операция 15", cut.Markup));
        Assert.Contains("Yandex транзакции", cut.Markup);
        Assert.DoesNotContain("Операция 29", cut.Markup);
    }

    [Fact]
    public void Without_the_profile_role_the_name_links_nowhere_and_the_profile_is_refused()
    {
        using var app = new TestApp();
        var cut = Open(app, "/", "operator", "operator123");
        cut.WaitForAssertion(() => Row(cut, "Каримов"));
        Assert.Equal("", Row(cut, "Каримов").QuerySelector("a")!.GetAttribute("href"));

        cut.InvokeAsync(() => app.Navigation.NavigateTo("/driver/1"));

        cut.WaitForAssertion(() => Assert.Contains("Нет доступа", cut.Markup));
        Assert.DoesNotContain("01A100AB", cut.Markup);
    }

    [Fact]
    public void A_park_without_eats_and_lock_access_shows_car_columns_and_no_lock()
    {
        using var app = new TestApp("unique.localhost");
        var cut = Open(app, "/", "director", "unique123");

        var drivers = app.Store.Parks.Single(p => p.Domain == "unique").Drivers;
        cut.WaitForAssertion(() => Assert.Contains($"{drivers.Count(d => d.InBot)} из {drivers.Count}", cut.Markup));
        Assert.Contains("Модель машины", cut.Markup);
        Assert.DoesNotContain("Снять деньги", cut.Markup);
    }
}
