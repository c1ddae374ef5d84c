/*
 * Blazor page at /parks, built by hand in BuildRenderTree: a spinner while loading, NoAccessPage
 * without a user name or when isModifier is set, otherwise two tab strips, a TopActions bar with a
 * search control, and a TaxiParksTable. The page forwards search text, tab changes and resets to
 * the table, and the table sends back badge counts (SendCounts) and park items (TriggerUpdate)
 * that go on to TopActions. Children are reached through component references captured during
 * rendering, so those exist only after a full render.
 */
using AntDesign;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ZenreZo.Client.Utils.MainAdmin;
using ZenreZo.Client.Services.MainAdminServices.ApiServices;
using ZenreZo.Client.Shared;
using ZenreZo.Client.Components;
using ZenreZo.Client.Components.Tab;
using ZenreZo.Client.Pages.BasePage;
using ZenreZo.Client.Pages.MainAdminPages.ParksListPage.Components;
using ZenreZo.Client.Utils.StaticDatas;
using ZenreZo.Library.Models.ApiModels.MainAdmin.AuthModels;
using ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks;

namespace ZenreZo.Client.Pages.MainAdminPages.ParksListPage;

[Authorize]
[Route("/parks")]
public class ParksListPage : BaseRazorComponent, IDisposable
{
    private string searchText = "";
    private TaxiParkStatus statusParks = TaxiParkStatus.All;
    private TopActions topActionsIndex = new();
    private TaxiParksTable taxiParksTable = new ();
    private _TelegramSendMessage telegramSendMessage = new();
    
    private ParkTypes parkType = ParkTypes.All;

    private bool _errorModalVisibility = false;
    private LoginInfo _loginInfo = new();

    private bool loading = false;
    private string search = "";
    private int total = 0;
    private int active = 0;
    private int taxiCount = 0;
    private ParkCounts counts = new ParkCounts();
    
    private int inactive => total - active;

    private int DeliveryCount => total - taxiCount;

    /// <summary>
    /// Sequence numbers are fixed literals tied to source positions so Blazor's diff can match
    /// frames across renders; each branch returns once it has closed what it opened.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (loading)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "display:flex; height:70%; width:100%; justify-content:center; align-items:center;");
            builder.OpenComponent<Spin>(3);
            builder.CloseComponent();
            builder.CloseElement();
            return;
        }

        // A non-empty UserName means OnInitializedAsync has loaded login info; until then, or when
        // isModifier is true, the NoAccessPage at the end is shown instead.
        if (!string.IsNullOrEmpty(_loginInfo.UserName) && !isModifier)
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "style", "gap:16px; height:75vh; display:flex; flex-direction:column;");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "style", "gap:20px; display:flex; flex-direction:row; flex-wrap:wrap;");
            // Both strips pass the current filter as ActiveTab and capture their MyTab into
            // statusTab or typeTab, which ResetFilters later calls ChangeMyTab on.
            RenderTab(builder, 10, statusParks, items =>
            {
                RenderTabItem(items, 0, TaxiParkStatus.All, counts.Total.ToString());
                RenderTabItem(items, 1, TaxiParkStatus.Active, counts.Active.ToString());
                RenderTabItem(items, 2, TaxiParkStatus.InActive, counts.InActive.ToString());
            }, tab => statusTab = tab);
            RenderTab(builder, 36, parkType, items =>
            {
                RenderTabItem(items, 0, ParkTypes.All, null);
                RenderTabItem(items, 1, ParkTypes.Taxi, counts.Taxi.ToString());
                RenderTabItem(items, 2, ParkTypes.Delivery, counts.Delivery.ToString());
            }, tab => typeTab = tab);
            builder.CloseElement();

            builder.OpenElement(59, "div");
            builder.AddAttribute(60, "class", "o-card");
            builder.AddAttribute(61, "style", "padding-top:1px");

            builder.OpenElement(63, "div");
            builder.AddAttribute(64, "class", "action-div-container");
            builder.OpenComponent<TopActions>(66);
            builder.AddAttribute(67, "isSuperAdmin", isSuperAdmin);
            builder.AddAttribute(68, "MySearchInput", (RenderFragment)(input =>
            {
                input.OpenComponent<SearchControl>(0);
                input.AddAttribute(1, "OnSearch", new Action<string>(SearchTaxiPark));
                input.AddComponentReferenceCapture(2, value => searchControl = (SearchControl)value);
                input.CloseComponent();
            }));
            // Any callback from TopActions for a new park triggers a full reset; the (Guid, bool)
            // payload is ignored.
            builder.AddAttribute(71, "PassNewTaxiPark", EventCallback.Factory.Create<(Guid, bool)>(this, _ => ResetFilters()));
            builder.AddComponentReferenceCapture(72, value => topActionsIndex = (TopActions)value);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<TaxiParksTable>(74);
            // The table raises TriggerUpdate with a park item, which Update forwards to
            // TopActions, and SendCounts with fresh counts, which GetCounts stores for the badges.
            builder.AddAttribute(75, "TriggerUpdate", EventCallback.Factory.Create<GetTaxiParkItem>(this, new Action<GetTaxiParkItem>(Update)));
            builder.AddAttribute(76, "SendCounts", EventCallback.Factory.Create<ParkCounts>(this, new Action<ParkCounts>(GetCounts)));
            builder.AddComponentReferenceCapture(77, value => taxiParksTable = (TaxiParksTable)value);
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
            return;
        }

        builder.OpenComponent<NoAccessPage>(78);
        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps one MyTab in its own region so child sequences 0 to 4 restart there and cannot clash
    /// with the caller's; every tab routes ChangeTab to ActiveteTab, which tells strips apart by
    /// the tab value's runtime type.
    /// </summary>
    private void RenderTab(RenderTreeBuilder builder, int sequence, object activeTab, RenderFragment items, Action<MyTab> capture)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MyTab>(0);
        builder.AddAttribute(1, "ActiveTab", activeTab);
        builder.AddAttribute(2, "ChangeTab", EventCallback.Factory.Create<object>(this, new Action<object>(ActiveteTab)));
        builder.AddAttribute(3, "MyTabItemm", items);
        builder.AddComponentReferenceCapture(4, value => capture((MyTab)value));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private static void RenderTabItem(RenderTreeBuilder builder, int sequence, object tab, string? badge)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MyTabItem>(0);
        builder.AddAttribute(1, "Tab", tab);
        builder.AddAttribute(2, "Style", "font-size:14px;");
        if (badge != null)
        {
            builder.AddAttribute(3, "Badge", badge);
            builder.AddAttribute(4, "BadgeColor", "var(--color-button-main) !important");
            builder.AddAttribute(5, "BadgeTextColor", "black");
        }
        builder.CloseComponent();
        builder.CloseRegion();
    }
    
    /// <summary>
    /// Sets loading before the awaits so any render in between shows only the spinner; once login
    /// info arrives, the full page or NoAccessPage renders.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        loading = true;
        StaticDatas.RemovePark();
        mainLayout.ChangedState();

        // Removing before adding keeps one subscription of this instance; Dispose removes it when
        // the page is left.
        mainLayout.RefreshParkMethod -= GetUserInfo;
        mainLayout.RefreshParkMethod += GetUserInfo;

        _loginInfo = await cookies.GetLoginInfo();
        loading = false;
    }
    /// <summary>
    /// Handler for the layout's RefreshParkMethod event; sender and arguments are ignored and the
    /// filters are reset.
    /// </summary>
    public async void GetUserInfo(object? m, EventArgs e)
    {
        ResetFilters();
    }

    /// <summary>
    /// Returns both tab strips and the search box to defaults, then resets the table; the captured
    /// references are null-checked because they are set only once the page has rendered.
    /// </summary>
    public void ResetFilters()
    {
        statusTab?.ChangeMyTab(TaxiParkStatus.All);
        statusParks = TaxiParkStatus.All;
        typeTab?.ChangeMyTab(ParkTypes.All);
        parkType = ParkTypes.All;
        searchControl?.Clear();
        taxiParksTable.ResetAll();
        StateHasChanged();
    }

    /// <summary>
    /// Search failures are caught and shown through ErrorModelGenerator on the layout instead of
    /// propagating to the search control.
    /// </summary>
    private void SearchTaxiPark(string searchText)
    {
        try
        {
            taxiParksTable.SearchTaxiPark(searchText);
        }
        catch (Exception e)
        {
            ErrorModelGenerator.GenerateError(mainLayout, e);
        }
    }

    /// <summary>
    /// Stores the counts the table sends and re-renders so the tab badges show them.
    /// </summary>
    private void GetCounts(ParkCounts counts)
    {
        this.counts = counts;
        StateHasChanged();
    }

    MyTab statusTab;
    MyTab typeTab;
    /// <summary>
    /// Only a value differing from the current filter is forwarded to the table, so clicking the
    /// already active tab sends nothing; the page re-renders in every case.
    /// </summary>
    private void ActiveteTab(object tab)
    {
        if (tab is TaxiParkStatus)
        {
            TaxiParkStatus state = (TaxiParkStatus)tab;
            if (statusParks != state)
            {
                statusParks = state;
                taxiParksTable?.TabStatusChanged(state);
            }
        }
        else if (tab is ParkTypes)
        {
            ParkTypes selectedType = (ParkTypes)tab;
            if (parkType != selectedType)
            {
                parkType = selectedType;
                taxiParksTable?.TabParkTypeChanged(selectedType);
            }
        }
        StateHasChanged();
    }

    private void Update(GetTaxiParkItem taxiParkModel)
    {
        topActionsIndex.Update(taxiParkModel);
    }

    private void HandleOk(MouseEventArgs e)
    {
        _errorModalVisibility = false;
    }

    private void HandleCancel(MouseEventArgs e)
    {
        _errorModalVisibility = false;
    }

    private SearchControl searchControl;

    /// <summary>
    /// Runs when Blazor disposes the page; without the removal the layout would keep a reference
    /// and call ResetFilters on a page no longer shown.
    /// </summary>
    public void Dispose()
    {
        mainLayout.RefreshParkMethod -= GetUserInfo;
    }
    
    private void Export()
    {
    }
}
