using System.Text.RegularExpressions;
using AntDesign;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using ZenreZo.Client.Pages.SelfEmployment;
using ZenreZo.Library.Models.ApiModels.SelfEmployment;
using ZenreZo.Library.Models.ApiModels.SelfEmployment.Addresses;
using ZenreZo.StubServer;

namespace ZenreZo.Tests;

/// <summary>The self-employment page of park1, signed in as director, against the stand-in.</summary>
public class SelfEmploymentTests
{
    private static async Task<(TestApp App, IRenderedComponent<IComponent> Cut)> Open(TestApp? app = null)
    {
        app ??= new TestApp();
        await app.SignIn();
        // The page with the container of AntDesign's notices, as App renders it.
        var cut = (IRenderedComponent<IComponent>)app.Render(b =>
        {
            b.OpenComponent<SelfEmploymentPage>(0);
            b.CloseComponent();
            b.OpenComponent<AntContainer>(1);
            b.CloseComponent();
        });
        Wait(cut, () =>
        {
            Assert.Contains("Юсупов Лазиз", cut.Markup);
            Assert.Contains("г. Ташкент", cut.Markup);
            // The form's start ends with the districts of the park's region.
            Assert.NotEmpty(cut.FindComponent<Select<int, SelfEmploymentDistricts>>().Instance.DataSource!);
        });
        return (app, cut);
    }

    /// <summary>The loads run against a server in the test process, on a busy machine.</summary>
    private static void Wait(IRenderedComponent<IComponent> cut, Action assertion) => cut.WaitForAssertion(assertion, TimeSpan.FromSeconds(15));

    private static Park Park1(TestApp app) => app.Store.Parks.First(p => p.Domain == "park1");

    private static string Rows(IRenderedComponent<IComponent> cut) => string.Join("|", cut.FindAll(".ant-table-tbody tr").Select(r => Regex.Replace(r.TextContent, @"\s+", " ").Trim()));

    private static void Click(IRenderedComponent<IComponent> cut, string selector, string text) =>
        TestApp.Click(cut, () => cut.FindAll(selector).First(e => e.TextContent.Contains(text)));

    /// <summary>Types into the first input of the selector, or into the <paramref name="next"/>th input after it.</summary>
    private static void Input(IRenderedComponent<IComponent> cut, string selector, string value, int next = 0) =>
        TestApp.Type(cut, () => cut.FindAll("input").SkipWhile(i => !i.Matches(selector)).ElementAt(next), value);


    [Fact]
    public async Task Drivers_are_counted_filtered_by_tab_searched_and_paged()
    {
        var (app, cut) = await Open();
        using var _ = app;

        Wait(cut, () => Assert.Equal(new[] { "Все14", "Самозанятые6", "Не самозанятые8", "Комитент4", "Не комитент10" },
            cut.FindAll(".my-tab-item").Take(5).Select(t => t.TextContent.Trim())));

        Click(cut, ".my-tab-item", "Самозанятые6");
        Wait(cut, () => Assert.Equal(6, cut.FindAll(".ant-table-tbody tr").Count));
        Assert.Contains("Абдуллаев Нодир", Rows(cut));
        Assert.DoesNotContain("Юсупов Лазиз", Rows(cut));

        Click(cut, ".my-tab-item", "Все");
        Wait(cut, () => Assert.Equal(10, cut.FindAll(".ant-table-tbody tr").Count));
        Click(cut, ".ant-pagination-item-2", "2");
        Wait(cut, () => Assert.StartsWith("11 Исмоилов Отабек", Rows(cut)));

        Input(cut, "input[placeholder='Поиск']", "Назаров");
        Click(cut, ".ant-input-search-button", "");
        Wait(cut, () => Assert.Single(cut.FindAll(".ant-table-tbody tr")));
        Assert.Contains("31234567899999", Rows(cut));
    }

    [Fact]
    public async Task A_picked_driver_is_registered_and_the_link_and_history_show()
    {
        var (app, cut) = await Open();
        using var _ = app;

        Click(cut, "a", "Юсупов Лазиз");
        // The PINFL fills the name and the region and district of the tax registry (ns10Code 18, ns11Code 1801),
        // and the village list offers that district's villages.
        Wait(cut, () =>
        {
            Assert.Contains("ЮСУПОВ ЛАЗИЗ ОГЛИ", cut.Markup);
            Assert.Contains("Самаркандская область", cut.Markup);
            Assert.Contains("г. Самарканд", cut.Markup);
            Assert.Contains(cut.FindComponent<Select<int, SelfEmploymentVillages>>().Instance.DataSource!, v => v.nameRu == "махалля Регистан");
        });

        Click(cut, "button", "Отправить запрос");
        Wait(cut, () => Assert.Contains("https://selfemp.example/claim/", cut.Markup));
        var claim = Assert.Single(Park1(app).SelfEmpClaims, c => c.Pinfl == "31234567891111");
        Assert.Equal("d10002", claim.DriverId);
        Assert.Contains(claim.Link, cut.Markup);

        Click(cut, ".my-tab-item", "История действий");
        Wait(cut, () => Assert.Contains("Ссылка отправлена", cut.Markup));

        // The next driver picked shows none of that link; another person's PINFL typed for him makes
        // a claim of that person alone.
        Wait(cut, () => Assert.Contains(cut.FindAll("a"), a => a.TextContent.Contains("Мирзаев Зафар")));
        Click(cut, "a", "Мирзаев Зафар");
        // His PINFL's lookup has ended when the send button shows again.
        Wait(cut, () =>
        {
            Assert.Contains("МИРЗАЕВ ЗАФАР ОГЛИ", cut.Markup);
            Assert.Contains(cut.FindAll("button"), b => b.TextContent.Contains("Отправить запрос"));
        });
        Assert.DoesNotContain(claim.Link, cut.Markup);
        Input(cut, "input[type=number]", "31234567901110");
        Wait(cut, () =>
        {
            Assert.Contains("ИСМОИЛОВ ОТАБЕК ОГЛИ", cut.Markup);
            Assert.Contains(cut.FindAll("button"), b => b.TextContent.Contains("Отправить запрос"));
        });
        Click(cut, "button", "Отправить запрос");
        Wait(cut, () => Assert.Contains(Park1(app).SelfEmpClaims, c => c.Pinfl == "31234567901110"));
        var other = Park1(app).SelfEmpClaims.Single(c => c.Pinfl == "31234567901110");
        Assert.Equal(("d10011", "ИСМОИЛОВ ОТАБЕК ОГЛИ"), (other.DriverId, other.Name));
        Assert.DoesNotContain(Park1(app).SelfEmpClaims, c => c.DriverId == "d10008");
    }

    [Fact]
    public async Task A_self_employed_driver_shows_the_check_with_activities_and_certificate()
    {
        var (app, cut) = await Open();
        using var _ = app;

        Click(cut, "a", "Каримов Алишер");
        Wait(cut, () => Assert.Contains("Самозанятые другого типа", cut.Markup));
        Assert.DoesNotContain(cut.FindAll("button"), b => b.TextContent.Contains("Отправить запрос"));

        Click(cut, "button", "Посмотреть");
        Wait(cut, () =>
        {
            Assert.Contains("Перевозка пассажиров и багажа легковым такси", cut.Markup);
            Assert.Contains("href=\"api/employment/GetCertificate?sourceId=SE-2026-000101\"", cut.Markup);
        });
    }

    [Fact]
    public async Task The_month_cards_open_the_created_claims_and_the_active_commitent_drivers()
    {
        var app = new TestApp();
        using var _ = app;
        var park = Park1(app);
        park.SelfEmpClaims.Clear();
        park.SelfEmpClaims.Add(new SelfEmpClaimRow { Id = 1, Name = "Готовый Водитель", Status = ClaimStatus.registered, CreateDate = DateTime.Now });
        park.SelfEmpClaims.Add(new SelfEmpClaimRow { Id = 2, Name = "Ждущий Водитель", Status = ClaimStatus.created, CreateDate = DateTime.Now });
        park.Drivers.First(d => d.DriverId == "d10005").LastActivity = DateTime.Now;
        var (_, cut) = await Open(app);

        // One registered claim this month at the park's 15 000 a head.
        Wait(cut, () => Assert.Contains($"{15000:N0} UZS", cut.FindAll(".o-card").First(c => c.TextContent.Contains("Зарегистрировано самозанятых")).TextContent));

        Click(cut, ".o-card", "Зарегистрировано самозанятых");
        Wait(cut, () => Assert.Contains("Готовый Водитель", cut.Markup));
        Assert.DoesNotContain("Ждущий Водитель", cut.Markup);
        TestApp.Fire(cut, () => cut.Find(".ant-modal .ant-checkbox-input"), e => e.Change(false));
        Wait(cut, () => Assert.Contains("Ждущий Водитель", cut.Markup));

        Click(cut, ".o-card", "Активные водители");
        Wait(cut, () => Assert.Contains(cut.FindAll(".ant-modal"), m => m.TextContent.Contains("Дата создания комитента") && m.TextContent.Contains("Азимов Тимур")));
    }

    [Fact]
    public async Task An_unknown_pinfl_gives_a_message()
    {
        var (app, cut) = await Open();
        using var _ = app;

        Input(cut, "input[type=number]", "39999999999999");

        Wait(cut, () => Assert.Contains("не найден", cut.Markup));
        Assert.DoesNotContain(Park1(app).SelfEmpClaims, c => c.Pinfl == "39999999999999");
    }

    [Fact]
    public async Task A_person_already_self_employed_is_refused()
    {
        var (app, cut) = await Open();
        using var _ = app;
        Input(cut, "input[type=number]", "31234567897777");
        Wait(cut, () => Assert.Contains(cut.FindAll("button"), b => b.TextContent.Contains("Отправить запрос")));
        Input(cut, "input[type=number]", "998901095053", next: 1);

        // Registered elsewhere after the form looked the person up.
        Park1(app).SelfEmpPersons.Add(new SelfEmpPersonRow { Pinfl = "31234567897777", IsSelfEmployed = true });
        Click(cut, "button", "Отправить запрос");

        Wait(cut, () => Assert.Contains("Этот пинфл имеет самозанятость", cut.Markup));
        Assert.DoesNotContain(Park1(app).SelfEmpClaims, c => c.Pinfl == "31234567897777");
    }
}
