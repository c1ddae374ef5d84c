/*
 * Shows a paged, searchable table of drivers from DriverApiService.DriversNoBot, with optional
 * self-employment and commitent filters and per-filter counts. LoadData sends the current paging,
 * search text and filter fields, then stores the drivers, counts and total that the hand-written
 * render tree reads. Each filter click changes a field and calls ClearAndLoadData, which the base
 * class provides. Rendering is done in code, so every element carries a fixed sequence number, and
 * helper methods take a starting number and add fixed offsets to it.
 */
using System.Linq.Expressions;
using AntDesign;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ZenreZo.Client.Components;
using ZenreZo.Client.Components.Icons;
using ZenreZo.Client.Pages.BasePage;
using ZenreZo.Client.Resources.Words;
using ZenreZo.Library.Models.ApiModels.Drivers;
using ZenreZo.Client.Services.AppApi.DriverApi;
using InActiveDriverModel = ZenreZo.Library.Models.ApiModels.Drivers.InActiveDriverModel;

namespace ZenreZo.Client.Pages.Drivers;

[Authorize]
public class NoBotDriversListPage : BaseRazorComponent
{
    /// <summary>
    /// Only ActiveDateChanged writes this after the parent sets it; the shown request does not send
    /// it.
    /// </summary>
    [Parameter] public DateTime ActiveUntil { get; set; }

    /// <summary>
    /// Both start empty so that a render that runs before the first response can read the list and
    /// counts without null checks.
    /// </summary>
    private List<DriverInfoModel> driversList { get; set; } = new();
    private DriverEmploymentCount employmentCountData = new DriverEmploymentCount();

    [Inject] private DriverApiService driverApi { get; set; }
    [Inject] private InactiveDriverService inactiveDriverService { get; set; }
    [Inject] private DriverSelfService driverSelfService { get; set; }

    private InActiveDriverModel.InactiveDriver selectedProfile;
    /// <summary>
    /// Three states: null means no self-employment filter, true means only self-employed drivers
    /// and false means only drivers who are not self-employed.
    /// </summary>
    private bool? withEmployment;
    private bool withCommitent;

    protected override void OnInitialized()
    {
        // Set before the first request so that the first page holds ten rows.
        _pageSize = 10;
        // LoadData is async void, so it is not awaited: OnInitialized returns while the request is
        // still running, and LoadData calls StateHasChanged itself when it is done.
        LoadData();
    }

    protected override async void LoadData()
    {
        try
        {
            _loading = true;
            // Renders right away so the table shows its spinner before the await.
            StateHasChanged();
            // The fourth argument is always true here, and the two filter fields are sent as they
            // are, so a null withEmployment asks for no employment filter.
            var response = await driverApi.DriversNoBot(_pageSkip, _pageSize, searchTextValue, true, withEmployment, withCommitent);

            if (!response.IsSuccess)
            {
                Notice.Show(response.Message);
                // The early return still runs the finally block, so the spinner is cleared even
                // when the API reports a failure.
                return;
            }

            // If Data is missing, the page gets an empty list and zero counts and total, not stale
            // rows.
            driversList = response.Data?.Drivers ?? new List<DriverInfoModel>();
            employmentCountData = new DriverEmploymentCount()
            {
                CommitentCount = response?.Data?.Employment.CommitentCount ?? default,
                EmploymentCount = response?.Data?.Employment.EmploymentCount ?? default,
                NoEmploymentCount = response?.Data?.Employment.NoEmploymentCount ?? default
            };
            _total = response?.Data?.Total ?? default;
        }
        catch (Exception ex)
        {
            Notice.Error(ex);
            return;
        }
        finally
        {
            // Runs on success, on API failure and on exception alike, so the table never stays in
            // its loading state.
            _loading = false;
            StateHasChanged();
        }
    }

    public void ActiveDateChanged(DateTime activeUntil)
    {
        ActiveUntil = activeUntil;
        ClearAndLoadData();
    }

    private void withSelfEmployment()
    {
        // Tri-state toggle: a click on the active "self-employed" filter clears it to null; any
        // other value, including "not self-employed", switches it to true.
        withEmployment = withEmployment == true ? null : true;
        ClearAndLoadData();
    }

    private void withOutSelfEmployment()
    {
        // Same rule as the self-employed toggle: false goes back to null, any other value becomes
        // false.
        withEmployment = withEmployment == false ? null : false;
        ClearAndLoadData();
    }

    private void withSelfCommitment()
    {
        // Unlike the employment filter this has only two states: each click flips it and reloads.
        withCommitent = !withCommitent;
        ClearAndLoadData();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "o-card d-flex flex-column");
        builder.AddAttribute(2, "style", "padding-top:1px; gap:12px;");
        // With no userData the card renders empty; the toolbar, table and fleet links all read
        // userData.
        if (userData != null)
        {
            builder.OpenComponent<Space>(3);
            builder.AddAttribute(4, "Class", "main-space space-class");
            builder.AddAttribute(5, "ChildContent", (RenderFragment)BuildToolbar);
            builder.CloseComponent();

            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "between-space-table");
            builder.OpenComponent<Table<DriverInfoModel>>(55);
            builder.AddAttribute(56, "DataSource", (IEnumerable<DriverInfoModel>)driversList);
            builder.AddAttribute(57, "Responsive", true);
            builder.AddAttribute(58, "Total", _total);
            builder.AddAttribute(59, "Loading", _loading);
            builder.AddAttribute(60, "PageIndex", _pageIndex);
            builder.AddAttribute(61, "PageSize", _pageSize);
            builder.AddAttribute(62, "Size", TableSize.Small);
            // Page changes and page-size changes both go to the same PageIndexChanged handler.
            builder.AddAttribute(63, "OnPageIndexChange", EventCallback.Factory.Create<PaginationEventArgs>(this, new Action<PaginationEventArgs>(PageIndexChanged)));
            builder.AddAttribute(64, "OnPageSizeChange", EventCallback.Factory.Create<PaginationEventArgs>(this, new Action<PaginationEventArgs>(PageIndexChanged)));
            // The table calls this once per row, which lets the Name and fleet-link cells use that
            // row's driver.
            builder.AddAttribute(65, "ChildContent", (RenderFragment<DriverInfoModel>)BuildColumns);
            // Sequence numbers 66–130 go to the column fragments, so the pager starts at 131.
            builder.AddAttribute(131, "PaginationTemplate", (RenderFragment<(int, int, int, string, EventCallback<PaginationEventArgs>)>)BuildPagination);
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    private void BuildToolbar(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SpaceItem>(6);
        builder.AddAttribute(7, "Style", "width:100px");
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(content =>
        {
            // Shows the total from the last response, not the number of rows on the current page.
            content.AddMarkupContent(9, "Все - ");
            content.AddContent(10, _total);
        }));
        builder.CloseComponent();

        builder.OpenComponent<SpaceItem>(12);
        builder.AddAttribute(13, "Class", "space-item-class");
        builder.AddAttribute(14, "Style", "gap:20px; flex-flow:wrap; width:100%; display:flex; align-items:end; justify-content:end;");
        builder.AddAttribute(15, "ChildContent", (RenderFragment)BuildFilters);
        builder.CloseComponent();
    }

    private void BuildFilters(RenderTreeBuilder builder)
    {
        // Only users whose settings allow self-employment access see the three filters; the search
        // box is always shown.
        if (userData.Setting.SelfEmploymentAccess)
        {
            // Exactly one of the two employment items is marked while withEmployment has a value;
            // when it is null neither item is marked. For example, false marks only this item.
            BuildFilterItem(builder, 16, withOutSelfEmployment, withEmployment.HasValue && !withEmployment.Value,
                "Только не самозанятый", employmentCountData.NoEmploymentCount);
            BuildFilterItem(builder, 27, withSelfEmployment, withEmployment.HasValue && withEmployment.Value,
                "Только самозанятый", employmentCountData.EmploymentCount);
            BuildFilterItem(builder, 38, withSelfCommitment, withCommitent,
                "Только комитент", employmentCountData.CommitentCount);
        }

        builder.OpenComponent<SearchControl>(49);
        builder.AddAttribute(50, "Value", searchTextValue);
        builder.AddAttribute(51, "OnSearch", new Action<string>(OnSearch));
        builder.AddAttribute(52, "WrapperStyle", "max-width:220px");
        builder.CloseComponent();
    }

    private void BuildFilterItem(RenderTreeBuilder builder, int seq, Action onClick, bool isChecked, string label, int count)
    {
        builder.OpenElement(seq, "div");
        builder.AddAttribute(seq + 1, "class", "d-flex align-items-center");
        builder.AddAttribute(seq + 2, "style", "gap:4px");
        // The whole row, icon and label together, is the click target, and EventCallback
        // re-renders this component after the handler runs.
        builder.AddAttribute(seq + 3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        // Each branch has its own sequence number, so Blazor's diff treats the filled icon and the
        // plain icon as different components.
        if (isChecked)
        {
            builder.OpenComponent<IconCheckFilled>(seq + 4);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<IconCheck>(seq + 5);
            builder.CloseComponent();
        }
        builder.OpenElement(seq + 6, "div");
        builder.AddAttribute(seq + 7, "class", "lbl-title-bold");
        // Puts the count in brackets after the label, for example a count of 12 renders as the
        // label followed by "(12)".
        builder.AddContent(seq + 8, $"{label} ({count})");
        builder.CloseElement();
        builder.CloseElement();
    }

    private RenderFragment BuildColumns(DriverInfoModel driver) => builder =>
    {
        AddPropertyColumn(builder, 66, c => c.Number, "№");
        AddPropertyColumn(builder, 70, c => c.Name, Strings.User, BuildNameCell(driver));
        AddPropertyColumn(builder, 106, c => c.CarNumber, "Номер машины");
        AddPropertyColumn(builder, 110, c => c.Phone, "Номер телефона");
        AddPropertyColumn(builder, 114, c => c.Pinfl, "PINFL");
        AddPropertyColumn(builder, 118, c => c.LastTransactionDate, "Дата последний транзакции");

        // Built by hand, not through AddPropertyColumn, because the helper cannot set Width. The
        // column is bound to Balance, but its cell shows only the fleet link.
        builder.OpenComponent<PropertyColumn<DriverInfoModel, decimal>>(122);
        builder.AddAttribute(123, "Property", (Expression<Func<DriverInfoModel, decimal>>)(c => c.Balance));
        builder.AddAttribute(124, "Title", "Yandex");
        builder.AddAttribute(125, "Width", "5%");
        builder.AddAttribute(126, "ChildContent", BuildFleetLinkCell(driver));
        builder.CloseComponent();
    };

    /// <summary>
    /// TProp is inferred from the lambda, so a single helper covers string, date and number
    /// columns. It uses seq to seq+3, and each caller leaves a gap of four; the Name column at 70
    /// leaves 74–105 for its cell content.
    /// </summary>
    private static void AddPropertyColumn<TProp>(RenderTreeBuilder builder, int seq,
        Expression<Func<DriverInfoModel, TProp>> property, string title, RenderFragment content = null)
    {
        builder.OpenComponent<PropertyColumn<DriverInfoModel, TProp>>(seq);
        builder.AddAttribute(seq + 1, "Property", property);
        builder.AddAttribute(seq + 2, "Title", title);
        if (content != null)
            builder.AddAttribute(seq + 3, "ChildContent", content);
        builder.CloseComponent();
    }

    private RenderFragment BuildNameCell(DriverInfoModel driver) => builder =>
    {
        builder.OpenElement(74, "div");
        builder.AddAttribute(75, "class", "d-flex align-items-center justify-content-between");
        builder.OpenElement(76, "div");
        builder.AddContent(77, driver.Name);
        builder.CloseElement();

        builder.OpenElement(79, "div");
        builder.AddAttribute(80, "class", "d-flex");
        builder.AddAttribute(81, "style", "gap: 8px;");

        builder.OpenElement(82, "div");
        builder.AddAttribute(83, "style", "width: 18px; height:18px;");
        // A null SelfEmployment shows no icon. False shows the red icon only when a PINFL exists.
        // In every case the fixed 18×18 box keeps the icon column aligned across rows.
        if (driver.SelfEmployment.HasValue)
        {
            if (driver.SelfEmployment.Value)
            {
                builder.OpenComponent<Tooltip>(84);
                builder.AddAttribute(85, "Placement", Placement.Top);
                builder.AddAttribute(86, "Title", "Самозанят");
                builder.AddAttribute(87, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(88, "div");
                    content.AddAttribute(89, "style", "margin-left:6px;");
                    content.OpenComponent<IconSelfEmployment>(90);
                    content.AddAttribute(91, "Driver", driver);
                    content.CloseComponent();
                    content.CloseElement();
                }));
                builder.CloseComponent();
            }
            else if (!string.IsNullOrEmpty(driver.Pinfl))
            {
                builder.OpenComponent<Tooltip>(92);
                builder.AddAttribute(93, "Placement", Placement.Top);
                builder.AddAttribute(94, "Title", "Не самозанят");
                builder.AddAttribute(95, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(96, "div");
                    content.AddAttribute(97, "style", "margin-left:6px;");
                    content.OpenComponent<IconSelfEmployment>(98);
                    content.AddAttribute(99, "FillColor", "#FF0000");
                    content.AddAttribute(100, "Driver", driver);
                    content.CloseComponent();
                    content.CloseElement();
                }));
                builder.CloseComponent();
            }
        }
        builder.CloseElement();

        builder.OpenElement(102, "div");
        builder.AddAttribute(103, "style", "width: 18px; height:18px;");
        // An empty box is still rendered for non-commitent drivers, for the same alignment reason.
        if (driver.IsCommitent)
        {
            builder.OpenComponent<IconCommitent>(104);
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    };

    private RenderFragment BuildFleetLinkCell(DriverInfoModel driver) => builder =>
    {
        // The link is built from the row's DriverId and the user's ParkId and opens in a new tab.
        // It only works inside the non-null userData branch of BuildRenderTree.
        string url = "https://fleet.yandex.ru/drivers/" + driver.DriverId + "/details?park_id=" + userData.ParkId;
        builder.OpenElement(127, "a");
        builder.AddAttribute(128, "href", url);
        builder.AddAttribute(129, "target", "_blank");
        builder.AddMarkupContent(130, "Инфо");
        builder.CloseElement();
    };

    /// <summary>
    /// The table supplies this tuple. The fragment draws its own Pagination, adds a custom class to
    /// the table's pager class, and passes the page changes back to the table's own handler.
    /// </summary>
    private RenderFragment BuildPagination((int PageSize, int PageIndex, int Total, string PagerClass, EventCallback<PaginationEventArgs> HandlePageChange) pager) => builder =>
    {
        builder.OpenComponent<Pagination>(132);
        builder.AddAttribute(133, "Class", pager.PagerClass + " my-custom-pagination");
        builder.AddAttribute(134, "Total", pager.Total);
        builder.AddAttribute(135, "PageSize", pager.PageSize);
        builder.AddAttribute(136, "Current", pager.PageIndex);
        builder.AddAttribute(137, "OnChange", EventCallback.Factory.Create<PaginationEventArgs>(this, pager.HandlePageChange));
        builder.CloseComponent();
    };
}
