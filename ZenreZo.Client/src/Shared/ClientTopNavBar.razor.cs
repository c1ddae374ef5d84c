/*
 * Renders the site's top navigation bar in two layouts: a fixed mobile strip with a drawer toggle,
 * and a desktop row with a horizontal menu, a deposit badge, the user name and a logout link. On
 * initialization it fetches the partner balance through talnorenApi, unless the first host label
 * is "offer", and writes the formatted value into partnerBalance, which RenderDeposit then
 * displays. Which menu entries appear depends on userData and isHasRole checks. A non-empty
 * ParkName switches to the main-admin variant, which adds a rollback icon that navigates to
 * "parks". Small static helpers build each link, icon and menu item from a base sequence number
 * plus fixed offsets.
 */
using System.Security.Claims;
using AntDesign;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ZenreZo.Client.Components.NewFolder;
using ZenreZo.Client.Pages.BasePage;
using ZenreZo.Client.Services;
using ZenreZo.Client.Services.TalnorenApi;
using ZenreZo.Library.Models.ApiModels;
using Strings = ZenreZo.Client.Resources.Words.Strings;

namespace ZenreZo.Client.Shared;

public class ClientTopNavBar : BaseRazorComponent
{
    /// <summary>
    /// Used for top-level links and submenu titles. SubMenuLinkStyle adds horizontal margin for
    /// entries nested in a submenu and for the lone ПИНФЛ item.
    /// </summary>
    private const string TopLinkStyle = "font-size:17px";
    private const string SubMenuLinkStyle = "font-size:17px; margin: 0 16px;";

    /// <summary>
    /// Drawer open state. Only Toogle flips it, and it is passed to MyDrawer as Toogled, so the
    /// mobile icon and the drawer's own callback share it.
    /// </summary>
    private bool toogled;

    [Parameter] public UserData? userData { get; set; }
    [Parameter] public AuthenticationState? context { get; set; }
    [Parameter] public EventCallback<ClaimsPrincipal> openTalnorenTransaction { get; set; }
    [Inject] private NavigationManager navigation { get; set; }
    [Inject] private TalnorenApiService talnorenApi { get; set; }

    [Parameter] public string ParkName { get; set; }
    /// <summary>
    /// Holds the text that RenderDeposit shows. OnInitializedAsync overwrites it with the formatted
    /// balance once the fetch succeeds.
    /// </summary>
    [Parameter] public string partnerBalance { get; set; } = "";
    [Parameter] public string Style { get; set; } = "";
    
    /// <summary>
    /// Any non-empty ParkName selects the main-admin layout. For ParkName "north" this shows the
    /// rollback icon and park label, moves the mobile bar down to top:35px, hides the user name and
    /// logout link, and points the drivers link at "drivers/north".
    /// </summary>
    private bool forMainAdmin {
        get => !string.IsNullOrEmpty(ParkName);
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // Null partners or null Data both give 0. "#,##0" adds group separators and drops
            // decimals, so 1234567 becomes "1,234,567" under a culture that uses commas. On an
            // exception partnerBalance keeps its previous value and the error is only logged.
            if (getSubDomain() != "offer")
            {
                var partners = await talnorenApi.PartnerBalance();
                partnerBalance = (partners?.Data?.Balance ?? 0).ToString("#,##0");
            }
        }

        catch (Exception ex)
        {
            SentryLogger.Error(ex, "");
        }
    }

    private string getSubDomain()
    {
        var url = NavManager.Uri.ToString();
        url = url.Replace("http://", "").Replace("https://", "");

        if (!string.IsNullOrWhiteSpace(url) && url.Contains("."))
        {
            url = url.Split('.')[0];
        }

        SentryLogger.domain = url;
        return url;
    }

    /// <summary>
    /// Submenu title templates, built once per instance. They call MenuLink with a null href, so
    /// the title renders as an anchor that does not navigate.
    /// </summary>
    RenderFragment settingMenu = builder => RenderMenuTitle(builder, "setting", "Настройки");

    RenderFragment transactionMenu = builder => RenderMenuTitle(builder, "dollar", "Выплаты");

    /// <summary>
    /// Returns true as soon as any listed page is in userData.AccessPages. It returns false for a
    /// null userData or an empty list.
    /// </summary>
    bool isAccessSubMenu(List<string> pages)
    {
        if (userData == null) return false;
        foreach (var x in pages)
        {
            if (userData.AccessPages.Contains(x)) return true;
        }

        return false;
    }

    /// <summary>
    /// True only when page is in the list and the user can access none of the other listed pages.
    /// With pages [a,b] and page a, AccessPages {a} gives true and {a,b} gives false. It does not
    /// require access to page itself, so an empty AccessPages also gives true.
    /// </summary>
    bool isOnlyThisPage(List<string> pages, string page)
    {
        if (userData == null) return false;
        if (!pages.Contains(page)) return false;

        foreach (var x in pages)
        {
            if (x != page && userData.AccessPages.Contains(x))
                return false;
        }

        return true;
    }

    private void Toogle()
    {
        toogled = !toogled;
        StateHasChanged();
    }

    /// <summary>
    /// Emits three top-level parts in order: the mobile bar, MyDrawer, and the "pc-view" desktop
    /// block. Sequence numbers are fixed literals so that Blazor's diffing can match nodes between
    /// renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "page");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "mobile-view o-card");
        // When forMainAdmin is true, the appended "top:35px" comes after "top:0px" in the same
        // style string and overrides it.
        builder.AddAttribute(4, "style", "border-radius:0px; height: 44px; justify-content:space-between; align-items:center; position:fixed; top:0px; width:100%; z-index:10; " + (forMainAdmin ? "top:35px" : ""));
        builder.OpenComponent<Icon>(5);
        builder.AddAttribute(6, "Type", "menu-unfold");
        builder.AddAttribute(7, "Theme", "outline");
        builder.AddAttribute(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Toogle));
        builder.AddAttribute(9, "Height", "30px");
        builder.AddAttribute(10, "Width", "30px");
        builder.AddAttribute(11, "Style", "padding-left:20px;");
        builder.CloseComponent();
        // The mobile bar shows the deposit badge to users with the "admin" role. The desktop block
        // below decides with isHasRole("viewDepositBalance") instead.
        if (userData != null && userData.Roles.Contains("admin") && context != null)
        {
            builder.OpenElement(12, "div");
            if (forMainAdmin)
            {
                builder.OpenComponent<Icon>(13);
                builder.AddAttribute(14, "Type", "rollback");
                builder.AddAttribute(15, "Theme", "outline");
                builder.AddAttribute(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => navigation.NavigateTo("parks")));
                builder.CloseComponent();
                builder.AddContent(17, ParkName);
            }
            builder.CloseElement();
            // The cast turns the RenderDeposit method group into a RenderFragment so it can be
            // added as content.
            builder.AddContent(18, (RenderFragment)RenderDeposit);
        }
        builder.CloseElement();

        builder.OpenComponent<MyDrawer>(20);
        builder.AddAttribute(21, "Toogled", toogled);
        builder.AddAttribute(22, "ToogleDrawer", EventCallback.Factory.Create(this, Toogle));
        builder.AddAttribute(23, "userData", userData);
        builder.AddAttribute(24, "userName", context?.User?.Identity?.Name);
        // Always false here, whatever forMainAdmin is.
        builder.AddAttribute(25, "MainAdmin", false);
        builder.CloseComponent();

        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "pc-view");
        builder.AddAttribute(32, "style", Style);
        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "class", "align-items-center auth d-flex justify-content-between o-card px-4 top-row");
        builder.AddAttribute(35, "style", "border-radius:0px; height: 44px;");

        builder.OpenElement(36, "div");
        builder.AddAttribute(37, "style", "display:flex; flex-direction:row; gap:10px;");
        if (forMainAdmin)
        {
            builder.OpenComponent<Icon>(38);
            builder.AddAttribute(39, "Height", "30px");
            builder.AddAttribute(40, "Width", "30px");
            builder.AddAttribute(41, "Type", "rollback");
            builder.AddAttribute(42, "Theme", "outline");
            builder.AddAttribute(43, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => navigation.NavigateTo("parks")));
            builder.AddAttribute(44, "Style", "cursor:pointer;");
            builder.CloseComponent();
            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "style", "background:  var(--color-button-main);border-radius: 10px;font-size: 18px; padding:2px 8px; margin: 0 6px; cursor:pointer");
            builder.AddContent(47, ParkName);
            builder.CloseElement();
        }
        builder.OpenComponent<Menu>(48);
        builder.AddAttribute(49, "Mode", MenuMode.Horizontal);
        builder.AddAttribute(50, "Style", "border-bottom: none;line-height:unset");
        builder.AddAttribute(51, "ChildContent", (RenderFragment)RenderMenuItems);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(52, "div");
        builder.AddAttribute(53, "class", "d-flex align-items-center");
        if (userData != null && isHasRole("viewDepositBalance") && context != null)
        {
            builder.AddContent(54, (RenderFragment)RenderDeposit);
        }
        // The user name and logout link appear only outside the main-admin layout, and only when
        // an authentication state was supplied.
        if (context != null && !forMainAdmin)
        {
            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "d-flex justify-content-center align-items-center");
            RenderIcon(builder, 57, "user");
            builder.OpenElement(63, "h5");
            builder.AddAttribute(64, "class", "mb-0 mt-0 p-1");
            builder.AddAttribute(65, "style", "color:black");
            // context is non-null inside this branch, so only Identity needs the null-conditional.
            builder.AddContent(66, context.User.Identity?.Name);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddContent(67, MenuLink("logout", "logout", Strings.Logout, TopLinkStyle));
        }
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Rendered as the ChildContent of the horizontal Menu. Items use even sequence numbers because
    /// RenderMenuItem also consumes sequence+1.
    /// </summary>
    private void RenderMenuItems(RenderTreeBuilder builder)
    {
        if (userData == null) return;

        if (isHasRole("drivers"))
            RenderMenuItem(builder, 0, !forMainAdmin ? "drivers" : "drivers/" + ParkName, "usergroup-add", Strings.Drivers, TopLinkStyle);

        if (isHasRole("transactions"))
            RenderMenuItem(builder, 2, "transactions", "transaction", Strings.Transactions, TopLinkStyle);

        if (isHasRole("setting_info") || isHasRole("setting_user") || isHasRole("setting_contact") || isHasRole("setting_pinfl"))
        {
            // When the only settings permission is setting_pinfl, a single top-level ПИНФЛ item is
            // shown instead of a one-entry submenu.
            if (!isHasRole("setting_info") && !isHasRole("setting_user") && !isHasRole("setting_contact") && isHasRole("setting_pinfl"))
            {
                RenderMenuItem(builder, 4, "pinfls", "idcard", "ПИНФЛ", SubMenuLinkStyle);
            }
            else
            {
                builder.OpenComponent<SubMenu>(6);
                builder.AddAttribute(7, "TitleTemplate", settingMenu);
                // The lambda runs each time the submenu renders, so the isHasRole checks are
                // evaluated then rather than when BuildRenderTree runs.
                builder.AddAttribute(8, "ChildContent", (RenderFragment)(subMenu =>
                {
                    if (isHasRole("setting_info"))
                        RenderMenuItem(subMenu, 0, "info", "info-circle", "О компании", SubMenuLinkStyle);
                    if (isHasRole("setting_user"))
                        RenderMenuItem(subMenu, 2, "users", "user", "Пользователи", SubMenuLinkStyle);
                    if (isHasRole("setting_contact"))
                        RenderMenuItem(subMenu, 4, "contacts", "phone", "Контакты", SubMenuLinkStyle);
                    if (isHasRole("setting_pinfl"))
                        RenderMenuItem(subMenu, 6, "pinfls", "idcard", "ПИНФЛ", SubMenuLinkStyle);
                }));
                builder.CloseComponent();
            }
        }

        // The payouts submenu appears when the user has at least one of the five payout-related
        // roles. Inside it, each entry is added only for its own role.
        if (isHasRole("chargeFromDriverDeposit") || isHasRole("fill_deposite") || isHasRole("refund_delivery") || isHasRole("salary") || isHasRole("debit_history"))
        {
            builder.OpenComponent<SubMenu>(9);
            builder.AddAttribute(10, "TitleTemplate", transactionMenu);
            builder.AddAttribute(11, "ChildContent", (RenderFragment)(subMenu =>
            {
                if (isHasRole("chargeFromDriverDeposit"))
                    RenderMenuItem(subMenu, 0, "transfer", "transaction", "Водителям", SubMenuLinkStyle);
                if (isHasRole("fill_deposite"))
                    RenderMenuItem(subMenu, 2, "payment_deposit", "bank", "Пополнение депозита", SubMenuLinkStyle);
                if (isHasRole("refund_delivery"))
                    RenderMenuItem(subMenu, 4, "bank", "bank", "Возмещение по доставке", SubMenuLinkStyle);
                if (isHasRole("salary"))
                    RenderMenuItem(subMenu, 6, "uploadBalance", "upload", "Загрузка файла", SubMenuLinkStyle);
                if (isHasRole("debit_history"))
                    RenderMenuItem(subMenu, 8, "debit_history", "transaction", "История кошелька", SubMenuLinkStyle);
            }));
            builder.CloseComponent();
        }

        if (isHasRole("self_employment"))
            RenderMenuItem(builder, 12, "self-employment", "user", Strings.SelfEmployment, TopLinkStyle);

        if (isHasRole("push_sender"))
            RenderMenuItem(builder, 14, "telegramSender", "send", Strings.Newslatter, TopLinkStyle);
    }

    /// <summary>
    /// Shared by the mobile and desktop layouts, and both call it only when context is non-null,
    /// which the context! in the click handler relies on. Clicking passes the current
    /// ClaimsPrincipal to the parent through openTalnorenTransaction.
    /// </summary>
    private void RenderDeposit(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "background:  var(--color-button-main);border-radius: 10px;font-size: 12px; padding:2px 8px; margin: 0 16px;cursor:pointer");
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => openTalnorenTransaction.InvokeAsync(context!.User)));
        builder.AddContent(3, "Депозит: ");
        builder.OpenElement(4, "span");
        builder.AddAttribute(5, "style", "font-weight:600; font-size:14px;");
        builder.AddContent(6, partnerBalance);
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Consumes sequence and sequence+1, so callers step by two between items.
    /// </summary>
    private static void RenderMenuItem(RenderTreeBuilder builder, int sequence, string href, string iconType, string title, string style)
    {
        builder.OpenComponent<MenuItem>(sequence);
        builder.AddAttribute(sequence + 1, "ChildContent", MenuLink(href, iconType, title, style));
        builder.CloseComponent();
    }

    private static void RenderMenuTitle(RenderTreeBuilder builder, string iconType, string title)
    {
        builder.OpenComponent<Template>(0);
        builder.AddAttribute(1, "ChildContent", MenuLink(null, iconType, title, TopLinkStyle));
        builder.CloseComponent();
    }

    /// <summary>
    /// A null href produces an anchor with no href attribute, which the submenu titles rely on. The
    /// icon takes sequences 4 to 9, so the h5 starts at 10.
    /// </summary>
    private static RenderFragment MenuLink(string? href, string iconType, string title, string style) => builder =>
    {
        builder.OpenElement(0, "a");
        if (href != null)
            builder.AddAttribute(1, "href", href);
        builder.AddAttribute(2, "class", "d-flex align-items-center");
        builder.AddAttribute(3, "style", style);
        RenderIcon(builder, 4, iconType);
        builder.OpenElement(10, "h5");
        builder.AddAttribute(11, "class", "mb-0 mt-0 p-1");
        builder.AddAttribute(12, "style", "color:black");
        builder.AddContent(13, title);
        builder.CloseElement();
        builder.CloseElement();
    };

    /// <summary>
    /// Consumes sequence through sequence+5, so callers leave a gap of six. For example, 57 uses 57
    /// to 62, which is why the following h5 in BuildRenderTree starts at 63.
    /// </summary>
    private static void RenderIcon(RenderTreeBuilder builder, int sequence, string type)
    {
        builder.OpenComponent<Icon>(sequence);
        builder.AddAttribute(sequence + 1, "Width", "24");
        builder.AddAttribute(sequence + 2, "Height", "24");
        builder.AddAttribute(sequence + 3, "Type", type);
        builder.AddAttribute(sequence + 4, "Theme", "outline");
        builder.AddAttribute(sequence + 5, "Style", "color:black");
        builder.CloseComponent();
    }

}
