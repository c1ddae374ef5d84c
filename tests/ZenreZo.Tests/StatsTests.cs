using AntDesign;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using ZenreZo.Client;
using ZenreZo.Client.Services.MainAdminServices.Auth;
using ZenreZo.Library.Models.ApiModels.MainAdmin.AuthModels;
using ZenreZo.StubServer;

namespace ZenreZo.Tests;

/// <summary>The main admin's driver statistics page (/driverStats) against the stand-in.</summary>
public class StatsTests
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Signs in on the admin host with the three parks that have drivers, moves the activity of the
    /// seed's December into the current month and opens /driverStats.
    /// </summary>
    private static async Task<(TestApp App, IRenderedComponent<App> Cut)> Open(string user = "admin", string password = "admin123")
    {
        var app = new TestApp("admin.localhost");
        app.Store.Parks.RemoveAll(p => p.Domain is not ("park1" or "unique" or "delivery"));
        var december = app.Seeded(2026, 12, 1);
        foreach (var driver in app.Store.Parks.SelectMany(p => p.Drivers).Where(d => d.LastActivity?.Year == december.Year && d.LastActivity?.Month == december.Month))
            driver.LastActivity = DateTime.Now;
        await app.Services.GetRequiredService<AdminAuthenticationService>().GetToken(new LoginRequest { UserName = user, Password = password });
        app.Navigation.NavigateTo("/driverStats");
        return (app, app.Render<App>());
    }

    private static async Task<(TestApp App, IRenderedComponent<App> Cut)> OpenPriceStats()
    {
        var (app, cut) = await Open();
        Switch(cut, "Водители и цены");
        return (app, cut);
    }

    /// <summary>Waits for the first load (either view lists the parks), then picks a view in the tab.</summary>
    private static void Switch(IRenderedComponent<App> cut, string tab)
    {
        cut.WaitForAssertion(() => Assert.Contains("Delivery Park", cut.Markup), Wait);
        TestApp.Click(cut, () => cut.FindAll(".my-tab-item").First(e => e.TextContent.Contains(tab)));
        cut.WaitForAssertion(() => Assert.Equal(tab == "Месячно", cut.FindAll(".ant-picker-range").Any()), Wait);
        cut.WaitForAssertion(() => Assert.Contains("Delivery Park", cut.Markup), Wait);
    }

    private static string Row(IRenderedComponent<App> cut, string park) =>
        cut.FindAll("tr.ant-table-row").Single(r => r.TextContent.Contains(park)).TextContent;

    [Fact]
    public async Task The_month_table_sums_the_parks_drivers_at_their_prices()
    {
        var (app, cut) = await OpenPriceStats();
        using var _ = app;

        // Park One this month: 4 self-employed at 15 000, 2 active commitent at 25 000; 6/14 self-employed, 4/14 commitent.
        cut.WaitForAssertion(() =>
        {
            var row = Row(cut, "Park One");
            Assert.Contains("60,000 UZS", row);
            Assert.Contains("50,000 UZS", row);
            Assert.Contains("110,000 UZS", row);
            Assert.Contains("4/10", row);
        }, Wait);
        Assert.Contains("12,000 UZS", Row(cut, "Unique Taxi"));
        var summary = cut.Find(".ant-table-summary").TextContent;
        Assert.Contains("Всего: 3", summary);
        Assert.Contains("72,000 UZS", summary);
        Assert.Contains("122,000 UZS", summary);

        // The self-employed-only switch keeps the self-employed drivers alone: one active commitent is left.
        TestApp.Click(cut, () => cut.FindAll("span").First(e => e.TextContent == "Только самозанятость").ParentElement!);
        cut.WaitForAssertion(() => Assert.Contains("85,000 UZS", Row(cut, "Park One")), Wait);

        // A search lists the matching park only.
        var search = cut.FindComponent<ZenreZo.Client.Components.SearchControl>();
        await cut.InvokeAsync(() => search.Instance.OnSearch!("unique"));
        cut.WaitForAssertion(() => Assert.Single(cut.FindAll("tr.ant-table-row")), Wait);
    }

    [Fact]
    public async Task The_sum_columns_sort_by_their_own_values_and_add_up_past_the_int_range()
    {
        var (app, cut) = await Open();
        using var _ = app;
        // Each park's sums fit an int; the summary row's sums across the parks do not.
        app.Store.Parks.Single(p => p.Domain == "unique").SelfEmploymentPrice = 2_100_000_000;
        app.Store.Parks.Single(p => p.Domain == "park1").SelfEmploymentPrice = 500_000_000;
        Switch(cut, "Водители и цены");

        // Unique Taxi has fewer self-employed drivers than Park One but the larger sum.
        TestApp.Click(cut, () => cut.FindAll("th").First(t => t.TextContent.Contains("Общая сумма")).QuerySelector(".ant-table-column-sorters")!);
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Delivery Park", "Park One", "Unique Taxi" },
            cut.FindAll("tr.ant-table-row").Select(r => r.QuerySelector("td")!.TextContent.Trim())), Wait);
        var summary = cut.Find(".ant-table-summary").TextContent;
        Assert.Contains("4,100,000,000 UZS", summary);
        Assert.Contains("4,100,050,000 UZS", summary);
    }

    [Fact]
    public async Task Another_month_counts_that_months_activity_and_moves_the_export_link()
    {
        var (app, cut) = await OpenPriceStats();
        using var _ = app;

        var picker = cut.FindComponent<DatePicker<DateTime?>>();
        var november = app.Seeded(2026, 11, 5);
        await cut.InvokeAsync(() => picker.Instance.ValueChanged.InvokeAsync(november));

        // The seed's November: Park One 2 × 15 000 + 2 × 25 000, Unique Taxi 12 000 + 20 000.
        cut.WaitForAssertion(() => Assert.Contains("80,000 UZS", Row(cut, "Park One")), Wait);
        Assert.Contains("112,000 UZS", cut.Find(".ant-table-summary").TextContent);
        Assert.Equal($"api/Stats/Download?date={november:ddMMyy}", cut.Find("a[download]").GetAttribute("href"));
    }


    [Fact]
    public async Task The_monthly_report_fetches_a_whole_page_of_parks()
    {
        var (app, cut) = await Open();
        using var _ = app;
        for (var i = 1; i <= 9; i++)
            app.Store.Parks.Add(new Park { Name = $"Extra {i:00}", Domain = $"extra{i}" });
        Switch(cut, "Водители и цены");
        Switch(cut, "Месячно");

        // 12 parks by name: page 1 holds 10 of them, page 2 the last two.
        cut.WaitForAssertion(() => Assert.Contains("Extra 09", cut.Markup), Wait);
        Assert.DoesNotContain("Park One", cut.Markup);
        TestApp.Click(cut, ".ant-pagination-item-2");
        cut.WaitForAssertion(() => Assert.Contains("Unique Taxi", cut.Markup), Wait);
        Assert.Contains("Park One", cut.Markup);
        Assert.DoesNotContain("Extra 09", cut.Markup);
    }

    [Fact]
    public async Task A_modifier_sees_no_access()
    {
        var (app, cut) = await Open("modifier", "modifier123");
        using var _ = app;

        cut.WaitForAssertion(() => Assert.Contains("Нет доступа", cut.Markup), Wait);
        Assert.Empty(cut.FindAll(".ant-table"));
    }
}
