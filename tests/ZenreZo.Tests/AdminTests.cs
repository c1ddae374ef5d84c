/*
 * Runs the whole client App under bUnit against the stub server's store, and each test builds its
 * own TestApp on the admin host name. OpenParks signs the admin in through
 * AdminAuthenticationService, navigates to /parks, renders App and waits for the table rows. The
 * helpers read park names from each row's first cell and open a row's menu by rendering the
 * dropdown's Overlay fragment. Because of that, the popconfirms and menu items run the table's own
 * handlers. Tests check both the rendered markup and app.Store, which shows that a UI action
 * reached the store. Actions are dispatched without awaiting, so every check on their results
 * waits in WaitForAssertion.
 */
using System.IdentityModel.Tokens.Jwt;
using AngleSharp.Dom;
using AntDesign;
using Bunit;
using Bunit.Rendering;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using ZenreZo.Client;
using ZenreZo.Client.Pages.MainAdminPages.ParksListPage.Components;
using ZenreZo.Client.Services.MainAdminServices.Auth;
using ZenreZo.Library.Models.ApiModels.MainAdmin.AuthModels;
using ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks;
using ZenreZo.Library.Models.ApiModels.SelectModels;
using ZenreZo.Library.Models.Authentication;
using ZenreZo.StubServer;

namespace ZenreZo.Tests;

/// <summary>
/// The main admin's parks list (/parks) and add-park wizard, and the broadcast dialog's file checks.
/// </summary>
public class AdminTests
{
    /// <summary>
    /// The time limit for each WaitForAssertion; the wizard's database step waits twenty seconds
    /// instead.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    private static TestApp NewApp() => new("admin.localhost");

    /// <summary>Signs the admin in as the admin login page does and opens /parks in the app.</summary>
    private static IRenderedComponent<App> OpenParks(TestApp app, string user = "admin", string password = "admin123")
    {
        // Blocks on the token request so the sign-in has finished before navigation and rendering
        // start.
        app.Services.GetRequiredService<AdminAuthenticationService>().GetToken(new LoginRequest { UserName = user, Password = password }).GetAwaiter().GetResult();
        app.Navigation.NavigateTo("/parks");
        var cut = app.Render<App>();
        // A modifier gets no table, so waiting for rows would only run out the time limit.
        if (user != "modifier")
            cut.WaitForAssertion(() => Assert.NotEmpty(Rows(cut)), Wait);
        return cut;
    }

    /// <summary>
    /// The selector tr.ant-table-row keeps only data rows, and the first cell gives the park names
    /// in table order.
    /// </summary>
    private static List<string> Rows(IRenderedComponent<App> cut) =>
        cut.FindAll("tbody tr.ant-table-row").Select(r => r.QuerySelector("td")!.TextContent.Trim()).ToList();

    /// <summary>
    /// Single throws when no row, or more than one row, has that name, so a duplicate name fails
    /// the test here.
    /// </summary>
    private static IElement Row(IRenderedComponent<App> cut, string name) =>
        cut.FindAll("tbody tr.ant-table-row").Single(r => r.QuerySelector("td")!.TextContent.Trim() == name);

    /// <summary>
    /// Only the tab's first child node is compared, so the count shown after the label does not
    /// affect the match.
    /// </summary>
    private static IElement Tab(IRenderedComponent<App> cut, string label) =>
        cut.FindAll(".my-tab-item").First(t => t.ChildNodes[0].TextContent.Trim() == label);

    /// <summary>
    /// A row's "Действия" menu. The browser shows it on hover through AntDesign's JS; here the row's
    /// own menu fragment is rendered, so its items run the table's handlers.
    /// </summary>
    private static IRenderedComponent<ContainerFragment> Menu(TestApp app, IRenderedComponent<App> cut, string park) =>
        app.Render(cut.FindComponents<DropdownButton>()[Rows(cut).IndexOf(park)].Instance.Overlay);

    /// <summary>
    /// Finds the popconfirm whose title starts with the given text and calls its OnConfirm
    /// directly. The call is not awaited, so callers check the outcome with WaitForAssertion.
    /// </summary>
    private static void Confirm(TestApp app, IRenderedComponent<App> cut, string park, string title)
    {
        var popconfirm = Menu(app, cut, park).FindComponents<Popconfirm>().First(p => p.Instance.Title.StartsWith(title));
        cut.InvokeAsync(() => popconfirm.Instance.OnConfirm.InvokeAsync(new MouseEventArgs()));
    }

    private static void ClickMenuItem(TestApp app, IRenderedComponent<App> cut, string park, string label)
    {
        // The first item whose markup contains the label wins, so a label that appears inside an
        // earlier item's markup would pick that earlier item.
        var item = Menu(app, cut, park).FindComponents<MenuItem>().First(m => m.Markup.Contains(label));
        cut.InvokeAsync(() => item.Instance.OnClick.InvokeAsync(new MouseEventArgs()));
    }

    [Fact]
    public void Parks_list_pages_filters_by_tab_and_searches()
    {
        using var app = NewApp();
        var cut = OpenParks(app);

        // Page one shows ten rows out of twelve parks, so page two holds the remaining two.
        Assert.Equal(10, Rows(cut).Count);
        // The tab text is the label followed by the count; skipping the three letters of Все
        // leaves the count, 12.
        Assert.Equal("12", Tab(cut, "Все").TextContent.Trim()[3..]);
        TestApp.Click(cut, ".ant-pagination-item-2");
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Unique Taxi", "Park One" }, Rows(cut)), Wait);

        // Changing the tab puts the pager back on page 1, which the next line checks.
        TestApp.Click(cut, () => Tab(cut, "Неактивные"));
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Courier Plus", "City Cab", "Delivery Park" }, Rows(cut)), Wait);
        Assert.Equal("1", cut.Find(".ant-pagination-item-active").TextContent.Trim());
        TestApp.Click(cut, () => Tab(cut, "Доставка"));
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Courier Plus", "Delivery Park" }, Rows(cut)), Wait);

        // The search applies only on the button click and combines with the delivery tab, leaving
        // one of that tab's two rows.
        TestApp.Type(cut, "input.ant-input", "courier");
        TestApp.Click(cut, ".ant-input-search-button");
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Courier Plus" }, Rows(cut)), Wait);

        // The top bar's "Таксопарки" resets tabs, search and page; paging then runs without the old search.
        TestApp.Click(cut, "a[href=parks]");
        cut.WaitForAssertion(() => Assert.Equal(10, Rows(cut).Count), Wait);
        // A missing value attribute is treated as an empty search box.
        Assert.Equal("", cut.Find("input.ant-input").GetAttribute("value") ?? "");
        TestApp.Click(cut, ".ant-pagination-item-2");
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Unique Taxi", "Park One" }, Rows(cut)), Wait);
    }

    [Fact]
    public void A_modifier_gets_no_access()
    {
        using var app = NewApp();
        var cut = OpenParks(app, "modifier", "modifier123");

        // The page shows the no-access text and renders no table rows at all.
        cut.WaitForAssertion(() => Assert.Contains("Нет доступа", cut.Markup), Wait);
        Assert.Empty(cut.FindAll("tbody tr"));
    }

    [Fact]
    public void Switching_a_park_off_and_deleting_one_change_the_list()
    {
        using var app = NewApp();
        var cut = OpenParks(app);

        // Switching a park off turns its row red and marks the store's park inactive.
        Confirm(app, cut, "Sky Taxi", "Вы хотите отключить");
        cut.WaitForAssertion(() => Assert.Contains("back-red", Row(cut, "Sky Taxi").ClassName), Wait);
        Assert.False(app.Store.Parks.Single(p => p.Domain == "sky").IsActive);
        TestApp.Click(cut, () => Tab(cut, "Неактивные"));
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Courier Plus", "City Cab", "Sky Taxi", "Delivery Park" }, Rows(cut)), Wait);
        // The three parks that were inactive before, plus this one, make the tab count 4.
        Assert.EndsWith("4", Tab(cut, "Неактивные").TextContent.Trim());

        // The default admin account is offered delete, unlike the lowered role in the next test.
        Confirm(app, cut, "City Cab", "Вы уверены");
        cut.WaitForAssertion(() => Assert.DoesNotContain("City Cab", Rows(cut)), Wait);
        Assert.DoesNotContain(app.Store.Parks, p => p.Domain == "citycab");
    }

    [Fact]
    public void Only_a_super_admin_is_offered_delete()
    {
        using var app = NewApp();
        // The role is changed before OpenParks signs in, so that sign-in sees the Admin role.
        app.Store.Admins.Single(a => a.UserName == "admin").Role = "Admin";
        var cut = OpenParks(app);

        var menu = Menu(app, cut, "Sky Taxi");
        // The same row menu keeps the switch-off popconfirm but has no delete popconfirm.
        Assert.Contains(menu.FindComponents<Popconfirm>(), p => p.Instance.Title.StartsWith("Вы хотите"));
        Assert.DoesNotContain(menu.FindComponents<Popconfirm>(), p => p.Instance.Title.StartsWith("Вы уверены"));
    }

    [Fact]
    public void Balance_history_and_turnover_come_from_the_parks_wallet_and_transactions()
    {
        using var app = NewApp();
        var cut = OpenParks(app);
        // The park under test is on page two.
        TestApp.Click(cut, ".ant-pagination-item-2");
        cut.WaitForAssertion(() => Assert.Contains("Park One", Rows(cut)), Wait);

        ClickMenuItem(app, cut, "Park One", "История баланса");
        // Newest first, amounts from hundredths; the balance after the newest entry is the park's balance.
        cut.WaitForAssertion(() => Assert.Contains("15,000,000", cut.Markup), Wait);
        Assert.Contains("-1,200,000", cut.Markup);
        Assert.Contains("25,400,000", cut.Markup);
        // The expected text is built with app.Seeded, so it follows the seeded date in the
        // dialog's own format.
        Assert.Contains(app.Seeded(2026, 11, 20).ToString("dd MMMM yyyy"), cut.Markup);

        // Turnover defaults to last month: November's fills of park1 with their upper commission.
        ClickMenuItem(app, cut, "Park One", "Оборот");
        cut.WaitForAssertion(() => Assert.Contains("620,000", cut.Markup), Wait);
        // The commission is 6,200 on a turnover of 620,000, which is one percent.
        Assert.Contains("6,200", cut.Markup);
        // Raising ValueChanged on the range picker chooses a new period, and the turnover total
        // changes to that period's sum.
        var picker = cut.FindComponent<RangePicker<DateTime?[]?>>();
        cut.InvokeAsync(() => picker.Instance.ValueChanged.InvokeAsync(new DateTime?[] { app.Seeded(2026, 12, 1), app.Seeded(2026, 12, 14) }));
        cut.WaitForAssertion(() => Assert.Contains("1,565,000", cut.Markup), Wait);
    }

    [Fact]
    public void Opening_a_park_signs_the_admin_into_it_and_leads_back_to_the_list()
    {
        using var app = NewApp();
        var cut = OpenParks(app);

        TestApp.Click(cut, () => Row(cut, "Samarkand Taxi").QuerySelector("td span")!);
        // The drivers page URL carries the park name escaped, so the URI is unescaped before
        // comparing.
        cut.WaitForAssertion(() => Assert.EndsWith("/drivers/Samarkand Taxi", Uri.UnescapeDataString(app.Navigation.Uri)), Wait);
        // The token sits in local storage as a JSON string, so its quotes are trimmed before
        // parsing; its park claim holds the domain.
        var token = new JwtSecurityTokenHandler().ReadJwtToken(app.Browser.LocalStorage["token"].Trim('"'));
        Assert.Equal("samarkand", token.Claims.Single(c => c.Type == "park").Value);
        // The park's top bar with its deposit, read with the park's token.
        cut.WaitForAssertion(() => Assert.Contains("5,400,000", cut.Markup), Wait);
        Assert.Contains("Samarkand Taxi", cut.Find(".pc-view").TextContent);

        // The rollback icon in the park's top bar leads back to the full list.
        TestApp.Click(cut, ".pc-view .anticon-rollback");
        cut.WaitForAssertion(() => Assert.Equal(10, Rows(cut).Count), Wait);
        Assert.EndsWith("/parks", app.Navigation.Uri);
    }

    private static IElement Modal(IRenderedComponent<App> cut) => cut.Find(".ant-modal");

    /// <summary>
    /// Clicks the first button whose trimmed text starts with the given text.
    /// </summary>
    private static void ClickButton(IRenderedComponent<App> cut, string text) =>
        TestApp.Click(cut, () => cut.FindAll("button").First(b => b.TextContent.Trim().StartsWith(text)));

    /// <summary>
    /// Raises the submit event on the modal's form directly.
    /// </summary>
    private static void Submit(IRenderedComponent<App> cut) => TestApp.Fire(cut, () => cut.Find(".ant-modal form"), e => e.Submit());

    [Fact]
    public void Adding_a_park_refuses_a_taken_domain_then_creates_it_and_waits_for_its_database()
    {
        using var app = NewApp();
        var cut = OpenParks(app);
        // The store size is taken before the refused attempt, which must not add a park.
        var parks = app.Store.Parks.Count;

        ClickButton(cut, "Добавить");
        // The wizard's first step has three text inputs, filled in order with name, domain and
        // database.
        cut.WaitForAssertion(() => Assert.Equal(3, Modal(cut).QuerySelectorAll("input.ant-input").Length), Wait);
        TestApp.Type(cut, () => Modal(cut).QuerySelectorAll("input.ant-input")[0], "Tashkent Go");
        // This domain already belongs to a seeded park, so the store refuses it.
        TestApp.Type(cut, () => Modal(cut).QuerySelectorAll("input.ant-input")[1], "park1");
        TestApp.Type(cut, () => Modal(cut).QuerySelectorAll("input.ant-input")[2], "tashkent_db");
        Submit(cut);
        cut.WaitForAssertion(() => Assert.Contains("Таксопарк с таким названием или доменом уже существует", cut.Markup), Wait);
        Assert.Equal(parks, app.Store.Parks.Count);

        // Only the domain is retyped; the name and database keep their earlier values.
        TestApp.Type(cut, () => Modal(cut).QuerySelectorAll("input.ant-input")[1], "tashkent");
        Submit(cut);
        cut.WaitForAssertion(() => Assert.Contains("Инициализация службы...", cut.Markup), Wait);
        var park = app.Store.Parks.Single(p => p.Domain == "tashkent");
        // The database value typed into the wizard becomes the park's connection string.
        Assert.Equal("tashkent_db", park.Config.ConnectionString);

        // After its countdown step 1 marks the database as created and shows the service settings.
        cut.WaitForAssertion(() => Assert.Contains("Multy Secret", cut.Markup), TimeSpan.FromSeconds(20));
        Assert.Equal(TaxiParkConfigStep.SettingDb, park.ConfigStep);
    }

    [Fact]
    public async Task The_wizard_resumes_a_park_at_its_step_and_finishes_with_credentials_that_sign_in()
    {
        using var app = NewApp();
        // The park is added straight to the store at SettingDb, so the wizard must open at the
        // service settings.
        app.Store.Parks.Add(new Park { Name = "Mid Park", Domain = "mid", AddedDate = DateTime.Now, ConfigStep = TaxiParkConfigStep.SettingDb });
        var cut = OpenParks(app);

        ClickMenuItem(app, cut, "Mid Park", "Настройки");
        cut.WaitForAssertion(() => Assert.Contains("Multy Secret", cut.Markup), Wait);
        // Input 0 takes the secret and input 2 the application id, while input 1 is left empty.
        TestApp.Type(cut, () => Modal(cut).QuerySelectorAll("input")[0], "mid-secret");
        TestApp.Type(cut, () => Modal(cut).QuerySelectorAll("input")[2], "app-mid");
        Submit(cut);

        // Step 3: the fleet's categories, read with the park's token.
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindComponents<Select<string, IdNameModel>>().Count), Wait);
        var park = app.Store.Parks.Single(p => p.Domain == "mid");
        Assert.Equal(("mid-secret", "app-mid", TaxiParkConfigStep.SettingService), (park.Config.MultySecret, park.Config.ApplicationId, park.ConfigStep));
        var selects = cut.FindComponents<Select<string, IdNameModel>>();
        // The category options load after the park token request, so the test waits for the first
        // select's DataSource before choosing.
        cut.WaitForAssertion(() => Assert.NotEmpty(selects[0].Instance.DataSource!), Wait);
        // Values are chosen by raising ValueChanged on each select instead of clicking its
        // dropdown.
        await cut.InvokeAsync(() => selects[0].Instance.ValueChanged.InvokeAsync("cat-fill"));
        await cut.InvokeAsync(() => selects[1].Instance.ValueChanged.InvokeAsync("cat-charge"));
        ClickButton(cut, "Сохранять");

        cut.WaitForAssertion(() => Assert.Contains("mid_admin", cut.Markup), Wait);
        Assert.Equal(TaxiParkConfigStep.Success, park.ConfigStep);
        Assert.Equal(("cat-fill", "cat-charge"), (park.TransactionCategories.Fill, park.TransactionCategories.Charge));
        Assert.Contains("http://mid.localhost/", cut.Markup);
        // The credentials are generated by the store, and both the admin password and the sign-in
        // below come from them.
        var credentials = park.Credentials!;
        Assert.Contains(credentials.AdminPassword, cut.Markup);

        var auth = app.Services.GetRequiredService<Client.Authentication.IAuthenticationService>();
        // Signs in with the generated user login through the client's park login, which proves the
        // store accepts those credentials.
        var signedIn = await auth.Login(new AuthenticationUserModel { Login = credentials.UserUserName, Password = credentials.UserPassword, Domain = "mid" });
        Assert.False(string.IsNullOrEmpty(signedIn?.token));

        // A refused token request shows its reason and leaves the categories button usable.
        app.Store.Parks.Remove(park);
        // With the park removed from the store, this button's token request is refused.
        ClickButton(cut, "Настроить категории");
        cut.WaitForAssertion(() => Assert.Contains("Таксопарк не найден", cut.Markup), Wait);
        cut.WaitForAssertion(() => Assert.DoesNotContain("ant-btn-loading", cut.FindAll("button").First(b => b.TextContent.Contains("Настроить категории")).ClassName), Wait);
        // The credentials step stays on screen after the failure.
        Assert.Contains("mid_admin", cut.Markup);
    }

    [Fact]
    public void Configuring_a_finished_park_saves_its_service_settings_and_closes()
    {
        using var app = NewApp();
        var cut = OpenParks(app);
        TestApp.Click(cut, ".ant-pagination-item-2");
        cut.WaitForAssertion(() => Assert.Contains("Park One", Rows(cut)), Wait);

        ClickMenuItem(app, cut, "Park One", "Настройки");
        // The update title appears first, and then the input fills with the park's current
        // application id.
        cut.WaitForAssertion(() => Assert.Contains("Обновление: Park One", cut.Markup), Wait);
        cut.WaitForAssertion(() => Assert.Equal("app-park1", Modal(cut).QuerySelectorAll("input")[2].GetAttribute("value")), Wait);
        TestApp.Type(cut, () => Modal(cut).QuerySelectorAll("input")[2], "app-park1-v2");
        Submit(cut);

        cut.WaitForAssertion(() => Assert.DoesNotContain("Обновление: Park One", cut.Markup), Wait);
        var park = app.Store.Parks.Single(p => p.Domain == "park1");
        // The connection string and step stay as they were; only the application id changed.
        Assert.Equal(("app-park1-v2", "park1_db", TaxiParkConfigStep.Success), (park.Config.ApplicationId, park.Config.ConnectionString, park.ConfigStep));
    }

    [Fact]
    public void The_broadcast_posts_to_every_active_park_and_to_one_after_a_park_was_opened()
    {
        using var app = NewApp();
        var cut = OpenParks(app);
        // An opened park leaves its own token in local storage; the broadcast still goes as the main admin.
        TestApp.Click(cut, () => Row(cut, "Samarkand Taxi").QuerySelector("td span")!);
        cut.WaitForAssertion(() => Assert.Contains("5,400,000", cut.Markup), Wait);
        TestApp.Click(cut, ".pc-view .anticon-rollback");
        cut.WaitForAssertion(() => Assert.Equal(10, Rows(cut).Count), Wait);

        // Opens the page's broadcast dialog for all parks.
        ClickButton(cut, "Отправить");
        cut.WaitForAssertion(() => Assert.Single(cut.FindComponents<TextArea>()), Wait);
        // The text is set through ValueChanged instead of being typed.
        cut.InvokeAsync(() => cut.FindComponent<TextArea>().Instance.ValueChanged.InvokeAsync("Всем паркам"));
        TestApp.Click(cut, ".ant-modal button.ant-btn-primary");

        // Every active park gets the post and no inactive park does.
        cut.WaitForAssertion(() => Assert.All(app.Store.Parks.Where(p => p.IsActive), p => Assert.Contains(p.Posts, m => m.Message == "Всем паркам")), Wait);
        Assert.All(app.Store.Parks.Where(p => !p.IsActive), p => Assert.DoesNotContain(p.Posts, m => m.Message == "Всем паркам"));

        // The park's own dialog is the table's.
        ClickMenuItem(app, cut, "Sky Taxi", "Рассылка");
        // Searching under TaxiParksTable picks the row's dialog, not the page's broadcast dialog
        // opened earlier.
        var dialog = cut.FindComponent<TaxiParksTable>().FindComponent<_TelegramSendMessage>();
        cut.InvokeAsync(() => dialog.FindComponent<TextArea>().Instance.ValueChanged.InvokeAsync("Одному парку"));
        TestApp.Click(cut, () => dialog.Find(".ant-modal button.ant-btn-primary"));
        cut.WaitForAssertion(() => Assert.Contains(app.Store.FindPark("sky")!.Posts, m => m.Message == "Одному парку"), Wait);
        // Exactly one post exists across all parks, so only the chosen park received it.
        Assert.Equal(1, app.Store.Parks.Sum(p => p.Posts.Count(m => m.Message == "Одному парку")));
    }

    [Fact]
    public void The_broadcast_refuses_a_wrong_type_too_many_files_and_a_file_over_3_MB()
    {
        using var app = NewApp();
        var cut = OpenParks(app);

        ClickButton(cut, "Отправить");
        cut.WaitForAssertion(() => Assert.Single(cut.FindComponents<InputFile>()), Wait);
        var input = cut.FindComponent<InputFile>();

        // A text file fails the type check.
        input.UploadFiles(InputFileContent.CreateFromText("hello", "note.txt"));
        cut.WaitForAssertion(() => Assert.Contains("Неподдерживаемый тип файла note.txt", cut.Markup), Wait);

        // Seven small images are one more than the six-file limit.
        input.UploadFiles(Enumerable.Range(0, 7).Select(i => InputFileContent.CreateFromBinary(new byte[10], $"img{i}.png")).ToArray());
        cut.WaitForAssertion(() => Assert.Contains("Вы не можете загружать более 6 файлов.", cut.Markup), Wait);

        // 3 × 1024 × 1024 + 1 = 3,145,729 bytes, one byte over the 3 MB limit.
        input.UploadFiles(InputFileContent.CreateFromBinary(new byte[3 * 1024 * 1024 + 1], "big.png"));
        cut.WaitForAssertion(() => Assert.Contains("Размер файла должен быть менее 3МБ.", cut.Markup), Wait);

        // Nothing was uploaded, so no image is attached.
        Assert.Empty(cut.FindComponents<Image>());
    }

    [Fact]
    public void OK_on_the_settings_dialogs_last_step_closes_it_and_reports_the_finished_park()
    {
        using var app = NewApp();
        // The park is at the last wizard step, so the dialog opens at the category form.
        var park = new Park { Name = "Mid Park", Domain = "mid", AddedDate = DateTime.Now, ConfigStep = TaxiParkConfigStep.SettingService };
        app.Store.Parks.Add(park);
        // This is the same sign-in as OpenParks, but here the dialog is rendered on its own,
        // without App.
        app.Services.GetRequiredService<AdminAuthenticationService>().GetToken(new LoginRequest { UserName = "admin", Password = "admin123" }).GetAwaiter().GetResult();
        // Collects every modalState value and every NewTaxiPark report that the dialog raises.
        var states = new List<bool>();
        var reported = new List<(Guid, bool)>();
        var cut = app.Render<_AddTaxiPark>(p => p
            .Add(d => d.isUpdate, true)
            .Add(d => d.Visisblity, true)
            .Add(d => d.TaxiPark, new GetTaxiParkItem { Id = park.Id, Name = park.Name, Domain = park.Domain, ConfigStep = TaxiParkConfigStep.SettingService })
            .Add(d => d.modalState, v => states.Add(v))
            .Add(d => d.NewTaxiPark, v => reported.Add(v)));

        // The category ids are typed into the step's first two inputs.
        TestApp.Type(cut, () => cut.FindAll(".ant-modal input")[0], "cat-fill");
        TestApp.Type(cut, () => cut.FindAll(".ant-modal input")[1], "cat-charge");
        TestApp.Fire(cut, () => cut.Find(".ant-modal form"), e => e.Submit());
        cut.WaitForAssertion(() => Assert.Contains("Служба успешно настроена!", cut.Markup), Wait);
        Assert.Equal(TaxiParkConfigStep.Success, park.ConfigStep);

        // OK in the footer closes the finished dialog.
        TestApp.Click(cut, ".ant-modal-footer .ant-btn-primary");
        // The dialog sends one report with the park's id and true, and raises modalState only
        // once, with false.
        cut.WaitForAssertion(() => Assert.Equal((park.Id, true), Assert.Single(reported)), Wait);
        Assert.Equal(new[] { false }, states);
    }
}
