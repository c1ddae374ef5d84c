/*
 * bUnit tests that sign in to a TestApp, render the whole client App at a route and drive the
 * driver pages through their markup: the bot driver list with paging, search and filters, inline
 * edits of the fine and ApiId cells, the lock toggle, the no-bot and inactive tabs with the status
 * changer, the driver profile and role-based access. Each test owns its TestApp, reads the saved
 * state back from app.Store and changes that store to make the server refuse or fail a request.
 * Open must come first, since it signs in before the first render. Row, Driver and Edit then find
 * a row by a name in its text, so each name used must occur in only one visible row.
 */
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
    /// <summary>
    /// Sign-in is blocked on with GetAwaiter().GetResult() because the tests are synchronous, and
    /// it runs before navigation and rendering so that the first render of App already has the
    /// session; the defaults are the director account most tests use.
    /// </summary>
    private static IRenderedComponent<App> Open(TestApp app, string path = "/", string login = "director", string password = "director123")
    {
        app.SignIn(login, password).GetAwaiter().GetResult();
        app.Navigation.NavigateTo(path);
        return app.Render<App>();
    }

    /// <summary>
    /// Reads the server-side record straight from park1 in the store, so assertions check what was
    /// saved rather than what the grid shows; Single throws if the id is absent, and setting a
    /// field here changes what the server answers next.
    /// </summary>
    private static DriverRow Driver(TestApp app, int id) => app.Store.Parks.Single(p => p.Domain == "park1").Drivers.Single(d => d.Id == id);

    /// <summary>
    /// Single throws when no row or several rows contain the name, so inside WaitForAssertion a
    /// lookup simply retries until the list has loaded.
    /// </summary>
    private static AngleSharp.Dom.IElement Row(IRenderedComponent<App> cut, string name) =>
        cut.FindAll("tr.ant-table-row").Single(r => r.TextContent.Contains(name));

    /// <summary>
    /// Opens the inactive tab and, once its first list (of its own default date) has loaded, picks
    /// the date 30 days before the seed's day, as that default does on the day the seed was written.
    /// </summary>
    private static void OpenInactive(TestApp app, IRenderedComponent<App> cut)
    {
        // The tab header is matched by exact text content, so a div that wraps the label together
        // with other text does not match.
        TestApp.Click(cut, () => cut.FindAll("div").First(d => d.TextContent == "Не активные"));
        // Waiting until nothing spins orders the date change after the default-date load, so the
        // list asserted later is the one for the picked date.
        cut.WaitForAssertion(() => Assert.Empty(cut.FindComponent<InActiveDriversListPage>().FindAll(".ant-spin-spinning")));
        // ActiveDateChanged is called on the component through the renderer's dispatcher instead
        // of through the date picker; the task is not awaited, and callers wait for its result
        // with WaitForAssertion.
        cut.InvokeAsync(() => cut.FindComponent<InActiveDriversListPage>().Instance.ActiveDateChanged(app.Seeded(2026, 11, 14)));
    }

    /// <summary>
    /// Column index 6 is the lock cell; a row counts as locked when that cell's markup contains the
    /// literal #F5222D, the value the lock test expects after a toggle.
    /// </summary>
    private static bool Locked(IRenderedComponent<App> cut, string name) =>
        Row(cut, name).QuerySelectorAll("td")[6].InnerHtml.Contains("#F5222D");

    /// <summary>Opens a cell of the row for editing, types the value and leaves the cell, which saves it.</summary>
    private static void Edit(IRenderedComponent<App> cut, string name, int cell, string value)
    {
        // cell indexes the editable wraps within the row, not its td cells: in the tests below 0
        // is the ApiId cell and 1 the fine cell.
        TestApp.Click(cut, () => Row(cut, name).QuerySelectorAll(".editable-cell-value-wrap")[cell]);
        // Each lambda finds the row again because the click re-renders the cell into an input,
        // which must be the only input in the row.
        TestApp.Type(cut, () => Row(cut, name).QuerySelector("input")!, value);
        // Leaving the input is what triggers the save; the typed value alone is not sent.
        TestApp.Fire(cut, () => Row(cut, name).QuerySelector("input")!, e => e.Blur());
    }

    [Fact]
    public void Bot_drivers_are_listed_by_page_and_narrowed_by_search_and_filters()
    {
        using var app = new TestApp();
        var cut = Open(app);

        // The counter reads in-bot drivers out of all the park's drivers (the last test builds it
        // that way), here 12 of 14; WaitForAssertion covers the asynchronous list load.
        cut.WaitForAssertion(() => Assert.Contains("12 из 14", cut.Markup));
        // The page size is 10, so the first page holds 10 of the 12 rows.
        Assert.Equal(10, cut.FindAll("tr.ant-table-row").Count);
        // Find throws if absent: for the director the name links to the profile of driver 1.
        cut.Find("a[href='/driver/1']");

        // Page 2 holds the remaining 2 rows (12 − 10), and the row's text starts with its ordinal
        // 11, so numbering continues across pages.
        TestApp.Click(cut, ".ant-pagination-item-2");
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("tr.ant-table-row").Count));
        Assert.StartsWith("11", Row(cut, "Абдуллаев").TextContent.Trim());

        // OnSearch is invoked directly through the dispatcher; the null-forgiving operator relies
        // on the page having set it.
        cut.InvokeAsync(() => cut.FindComponent<SearchControl>().Instance.OnSearch!("Азимов"));
        cut.WaitForAssertion(() => Assert.Contains("1 из 14", cut.Markup));
        // The filter labels carry counts that follow the search result, here one matching driver.
        Assert.Contains("Только комитент (1)", cut.Markup);

        // An empty search restores the full list first, so the filter below narrows all 12 rows
        // and not the search result.
        cut.InvokeAsync(() => cut.FindComponent<SearchControl>().Instance.OnSearch!(""));
        cut.WaitForAssertion(() => Assert.Contains("12 из 14", cut.Markup));
        // The filter is a clickable flex div found by its label; it narrows the list to 4 rows,
        // which all fit on one page.
        TestApp.Click(cut, () => cut.FindAll("div.d-flex.align-items-center").First(d => d.TextContent.Contains("Только самозанятый")));
        cut.WaitForAssertion(() => Assert.Contains("4 из 14", cut.Markup));
        Assert.Equal(4, cut.FindAll("tr.ant-table-row").Count);
    }

    [Fact]
    public void A_fine_in_range_is_saved_and_one_out_of_range_is_refused()
    {
        using var app = new TestApp();
        var cut = Open(app);
        // Waits for the first list load before editing, since Edit needs the row in place.
        cut.WaitForAssertion(() => Row(cut, "Каримов"));

        // Cell 1 is the fine percent; 25 lies inside the accepted range.
        Edit(cut, "Каримов", 1, "25");
        // The saved cell closes when the answer has come, as the notice shows.
        cut.WaitForAssertion(() => Assert.Contains("Изменение успешно сохранено", cut.Markup));
        // The store holds 25, which shows the server saved it and not only the grid.
        Assert.Equal(25, Driver(app, 1).FinePercent);
        cut.WaitForAssertion(() => Assert.Null(Row(cut, "Каримов").QuerySelector("input")));
        // The closed cell shows the value followed by a percent sign.
        Assert.Contains("25 %", Row(cut, "Каримов").TextContent);

        // 150 is outside the range: the server refuses it, and both the cell and the store keep
        // the previous 5.
        Edit(cut, "Юсупов", 1, "150");
        cut.WaitForAssertion(() => Assert.Contains("5 %", Row(cut, "Юсупов").TextContent));
        Assert.Equal(5, Driver(app, 2).FinePercent);

        // A second render of App loads the list afresh from the server, so 25 appearing there
        // confirms that the value persisted.
        var reloaded = app.Render<App>();
        reloaded.WaitForAssertion(() => Assert.Contains("25 %", Row(reloaded, "Каримов").TextContent));
    }

    [Fact]
    public void An_ApiId_is_saved_trimmed_and_a_duplicate_is_refused()
    {
        using var app = new TestApp();
        var cut = Open(app);
        cut.WaitForAssertion(() => Row(cut, "Турсунов"));

        // The spaces around the typed value are trimmed before it is stored, giving "404".
        Edit(cut, "Турсунов", 0, " 404 ");
        cut.WaitForAssertion(() => Assert.Contains("Изменение успешно сохранено", cut.Markup));
        Assert.Equal("404", Driver(app, 4).ApiId);

        // 101 already belongs to another driver, so the save is refused with the duplicate message
        // and driver 8 keeps its empty ApiId.
        Edit(cut, "Мирзаев", 0, "101");
        cut.WaitForAssertion(() => Assert.Contains("уже у другого водителя", cut.Markup));
        Assert.Equal("", Driver(app, 8).ApiId);
    }

    [Fact]
    public void The_lock_toggle_is_saved_and_a_refused_one_is_reported()
    {
        using var app = new TestApp();
        var cut = Open(app);
        cut.WaitForAssertion(() => Row(cut, "Каримов"));

        // The clickable div inside column 6 toggles the lock; driver 1 starts unlocked, so one
        // click locks it in both the store and the grid.
        TestApp.Click(cut, () => Row(cut, "Каримов").QuerySelectorAll("td")[6].QuerySelector("div")!);
        cut.WaitForAssertion(() => Assert.Contains("Изменение успешно сохранено", cut.Markup));
        Assert.True(Driver(app, 1).IsChargeLocked);
        Assert.True(Locked(cut, "Каримов"));

        // The server no longer knows the driver under this id, so it refuses the next change.
        Driver(app, 2).DriverId = "gone";
        // The second row's toggle is sent with the changed id, and only the refusal notice is
        // asserted.
        TestApp.Click(cut, () => Row(cut, "Юсупов").QuerySelectorAll("td")[6].QuerySelector("div")!);
        cut.WaitForAssertion(() => Assert.Contains("Водитель не найден", cut.Markup));
    }

    [Fact]
    public void A_list_that_fails_to_load_stops_showing_its_spinner()
    {
        using var app = new TestApp();
        // A row the stand-in cannot read makes its driver list answer with an error page instead of JSON.
        app.Store.Parks.Single(p => p.Domain == "park1").Drivers.Add(null!);
        var cut = Open(app);

        // The table must still render after the failed load, and then every spinner must stop
        // rather than spin forever.
        cut.WaitForAssertion(() => cut.Find(".ant-table"));
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".ant-spin-spinning")));
    }

    [Fact]
    public void The_no_bot_tab_lists_the_drivers_outside_the_bot_with_their_fleet_link()
    {
        using var app = new TestApp();
        var cut = Open(app);
        cut.WaitForAssertion(() => Assert.Contains("12 из 14", cut.Markup));

        // The no-bot tab is opened by its exact label only after the bot list has loaded.
        TestApp.Click(cut, () => cut.FindAll("div").First(d => d.TextContent == "Нет в боте"));

        // The tab counts two drivers, and a driver from the bot list is absent, so the two lists
        // don't overlap.
        cut.WaitForAssertion(() => Assert.Contains("Все - 2", cut.Markup));
        Assert.Contains("Саидов Иброхим", cut.Markup);
        // Each row in this tab carries the driver's details link in the fleet service.
        Assert.Contains("https://fleet.yandex.ru/drivers/d10006/details", cut.Markup);
        Assert.DoesNotContain("Каримов", cut.Markup);
    }

    [Fact]
    public void Inactive_drivers_follow_the_date_and_the_status_changer_saves_status_and_comment()
    {
        using var app = new TestApp();
        var cut = Open(app);
        cut.WaitForAssertion(() => Assert.Contains("12 из 14", cut.Markup));

        OpenInactive(app, cut);
        // At the date OpenInactive picks, six drivers are listed, and the row's markup carries
        // #1890FF.
        cut.WaitForAssertion(() => Assert.Contains("Все - 6", cut.Markup));
        Assert.Contains("#1890FF", Row(cut, "Каримов").InnerHtml);
        // Another date gives four rows, showing that the list is reloaded for the chosen date.
        cut.InvokeAsync(() => cut.FindComponent<InActiveDriversListPage>().Instance.ActiveDateChanged(app.Seeded(2026, 11, 5)));
        cut.WaitForAssertion(() => Assert.Contains("Все - 4", cut.Markup));

        // Clicking a row opens a DriverStatusChanger for that driver.
        TestApp.Click(cut, () => Row(cut, "Турсунов"));
        var changer = cut.FindComponent<DriverStatusChanger>();
        // The status select is bypassed by setting selectedProfile directly; only the comment goes
        // through the textarea.
        changer.Instance.selectedProfile!.Status = YandexDriverStatus.OPEN;
        TestApp.Type(changer, "textarea", "Выйдет завтра");
        // The first button in the changer saves; afterwards the row shows the new comment and
        // status label, the store holds both, and the changer is removed.
        TestApp.Click(changer, "button");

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
        cut.WaitForAssertion(() => Assert.Contains("12 из 14", cut.Markup));
        OpenInactive(app, cut);
        cut.WaitForAssertion(() => Row(cut, "Турсунов"));

        TestApp.Click(cut, () => Row(cut, "Турсунов"));
        var changer = cut.FindComponent<DriverStatusChanger>();
        changer.Instance.selectedProfile!.Status = YandexDriverStatus.REJECTED;
        TestApp.Type(changer, "textarea", "черновик");
        // The clickable div in the modal title closes the changer without saving.
        TestApp.Click(changer, ".ant-modal-title div[style*='cursor']");

        // After closing, the row keeps its previous status label, the draft comment appears
        // nowhere, and the store still holds WARNINGS, so the change to selectedProfile stayed
        // inside the changer.
        cut.WaitForAssertion(() => Assert.Empty(cut.FindComponents<DriverStatusChanger>()));
        Assert.Contains("Предупреждение", Row(cut, "Турсунов").TextContent);
        Assert.DoesNotContain("черновик", cut.Markup);
        Assert.Equal(YandexDriverStatus.WARNINGS, Driver(app, 4).Status);
    }

    [Fact]
    public void The_profile_shows_the_driver_and_a_balance_period_opens_its_fleet_transactions()
    {
        using var app = new TestApp();
        // Opens the profile route of driver 1 directly instead of clicking through the list.
        var cut = Open(app, "/driver/1");

        cut.WaitForAssertion(() => Assert.Contains("Каримов Алишер", cut.Markup));
        Assert.Contains("01A100AB", cut.Markup);
        // The profile's default table holds three rows for this driver.
        Assert.Equal(3, cut.FindAll("tr.ant-table-row").Count);

        // The balance filter lists two periods; clicking the first opens its fleet transactions,
        // which contain one operation and not the other, so only that period's operations are
        // shown.
        TestApp.Click(cut, () => cut.FindAll("div.filter-item").Single(d => d.TextContent == "Баланс инфо"));
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("tr.ant-table-row").Count));
        TestApp.Click(cut, () => cut.FindAll("tr.ant-table-row")[0]);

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
        // For a user without the profile role the name anchor keeps an empty href.
        Assert.Equal("", Row(cut, "Каримов").QuerySelector("a")!.GetAttribute("href"));

        // Navigation runs through the dispatcher because App is already rendered and reacts to the
        // location change.
        cut.InvokeAsync(() => app.Navigation.NavigateTo("/driver/1"));

        // The profile route then shows the no-access message and none of the driver's data.
        cut.WaitForAssertion(() => Assert.Contains("Нет доступа", cut.Markup));
        Assert.DoesNotContain("01A100AB", cut.Markup);
    }

    [Fact]
    public void A_park_without_eats_and_lock_access_shows_car_columns_and_no_lock()
    {
        // A TestApp built for another host serves the unique park, which has its own director
        // password.
        using var app = new TestApp("unique.localhost");
        var cut = Open(app, "/", "director", "unique123");

        var drivers = app.Store.Parks.Single(p => p.Domain == "unique").Drivers;
        // The expected counter is computed from that park's store, in-bot drivers out of all
        // drivers, instead of from fixed numbers.
        cut.WaitForAssertion(() => Assert.Contains($"{drivers.Count(d => d.InBot)} из {drivers.Count}", cut.Markup));
        // This park shows the car model column and no charge-lock action.
        Assert.Contains("Модель машины", cut.Markup);
        Assert.DoesNotContain("Снять деньги", cut.Markup);
    }
}
