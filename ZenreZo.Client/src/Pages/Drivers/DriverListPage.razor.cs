/*
 * Shows the driver-management page: a role gate wraps a three-tab view, and only the bot-driver
 * tab is built here in full, while the other two tabs host child list components. On that tab,
 * LoadData fills a paged table from the driver API, and the self-employment and commitent filters,
 * the search text and the page state are all passed into that one request. Two table cells can be
 * edited in place; editDriverId and editMode pick the single cell that shows an input, and
 * stopEdit sends the edited value. The charge-lock toggle updates the loaded rows before it calls
 * the API and restores them if the API refuses. The inactive tab gets its date from the picker
 * here, both as a parameter and through a captured reference to the child page.
 */
using Microsoft.AspNetCore.Authorization;
using ZenreZo.Client.Services.AppApi.DriverApi;
using AntDesign;
using ZenreZo.Client.Resources.Words;
using ZenreZo.Client.Pages.BasePage;
using ZenreZo.Client.Components;
using ZenreZo.Client.Components.Icons;
using ZenreZo.Library.Models.ApiModels.Drivers;
using ZenreZo.Library.Models.ApiModels.Drivers.ApiRequestModels;
using ZenreZo.Client.Components.Tab;
using ZenreZo.Library.Enums;
using ZenreZo.Client.Services;
using ZenreZo.Client.Utils;

using ZenreZo.Client.Services.FleetApi;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Linq.Expressions;

namespace ZenreZo.Client.Pages.Drivers
{
    /// <summary>
    /// The authorization attribute admits only users in the "drivers" role, and the render tree
    /// adds a second gate through RoleDirector with RoleEnums.driver.
    /// </summary>
    [Authorize(Roles = "drivers")]
    [Route("/drivers")]
    [Route("/drivers/{Name}")]
    [Route("/")]
    public class DriverListPage : BaseRazorComponent
    {

        /// <summary>
        /// Used only in OnInitialized, to send a logged-in user with no Name in the route to the
        /// park list.
        /// </summary>
        [Inject]
        NavigationManager navigaton { get; set; }

        /// <summary>
        /// Serves the paged driver query and the three write calls: Lock, Fine and ApiId.
        /// </summary>
        [Inject]
        DriverApiService driverApi { get; set; }

        /// <summary>
        /// Used only for the overall driver count that appears as the denominator beside the
        /// filtered total.
        /// </summary>
        [Inject]
        FleetApiService fleetApi { get; set; }


        [Inject]
        ModalService _modalService { get; set; }

        /// <summary>
        /// Route segment from "/drivers/{Name}". It defaults to an empty string, so the emptiness
        /// checks in OnInitialized also cover the routes that have no segment.
        /// </summary>
        [Parameter]
        public string Name { get; set; } = "";

        DriverInfoModel userDetailModal;

        /// <summary>
        /// Rows of the current page, bound as the table's DataSource. LoadData replaces the whole
        /// list. Inline edits and the lock toggle change rows in place, so unsaved input shows
        /// until the next load.
        /// </summary>
        List<DriverInfoModel> items = new List<DriverInfoModel>();

        /// <summary>
        /// Per-filter counts shown in brackets next to each filter option. It starts as an empty
        /// instance, so a render before the first load can read its properties without a null
        /// check.
        /// </summary>
        DriverEmploymentCount employmentCountResult = new DriverEmploymentCount();
        /// <summary>
        /// Picks which tab body is rendered. It holds default(DriversTabs) until ActiveteTab stores
        /// a clicked tab.
        /// </summary>
        DriversTabs activeTab;
        /// <summary>
        /// Filled by the component reference capture only while the inactive tab is rendered. Until
        /// then it is null, and ActiveDateChanged checks for that before using it.
        /// </summary>
        InActiveDriversListPage inActiveDriversListPage;
        /// <summary>
        /// Builds the UI directly with RenderTreeBuilder. Each sequence number is tied to a fixed
        /// position in this method, and Blazor's diff uses those numbers to match frames between
        /// renders. An edit here must keep the numbers unique and keep each one on the same call it
        /// belongs to.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Everything the page shows is passed as the Page fragment of RoleDirector, with the
            // driver role.
            builder.OpenComponent<RoleDirector>(0);
            builder.AddAttribute(1, "Role", RoleEnums.driver);
            builder.AddAttribute(2, "Page", (RenderFragment)((page) => {
                // Nothing inside the gate renders until userData is set. The branches below read
                // userData.Setting, ForEats and ParkId without any further check on userData.
                if (userData != null)
                {
                    page.OpenElement(3, "div");
                    page.AddAttribute(4, "class", "tab-wrapper");
                    page.AddAttribute(5, "b-dtgbk1zmgo");
                    // The tab strip gets the current activeTab. Its ChangeTab callback is typed as
                    // object, which is why ActiveteTab takes an object and pattern-matches it.
                    page.OpenComponent<MyTab>(6);
                    page.AddAttribute(7, "ActiveTab", activeTab);
                    page.AddAttribute(8, "ChangeTab", EventCallback.Factory.Create<object>(this, ActiveteTab));
                    page.AddAttribute(9, "Rectangular", true);
                    page.AddAttribute(10, "WrapperClass", "my-custom-mobile-tab");
                    page.AddAttribute(11, "Style", "width:100%;");
                    // Attribute names are matched to MyTab's parameter names by string, so this
                    // spelling has to equal that parameter's name. The three items are declared in
                    // this order: bot drivers, no-bot, inactive.
                    page.AddAttribute(12, "MyTabItemm", (RenderFragment)((tabs) => {
                        tabs.OpenComponent<MyTabItem>(13);
                        tabs.AddAttribute(14, "Tab", DriversTabs.BotDriver);
                        tabs.AddAttribute(15, "Style", "font-size:14px;");
                        tabs.CloseComponent();
                        tabs.AddMarkupContent(16, "\r\n                         ");
                        tabs.OpenComponent<MyTabItem>(17);
                        tabs.AddAttribute(18, "Tab", DriversTabs.NoBot);
                        tabs.AddAttribute(19, "Style", "font-size:14px;");
                        tabs.CloseComponent();
                        tabs.AddMarkupContent(20, "\r\n                         ");
                        tabs.OpenComponent<MyTabItem>(21);
                        tabs.AddAttribute(22, "Tab", DriversTabs.InActive);
                        tabs.AddAttribute(23, "Style", "font-size:14px;");
                        tabs.CloseComponent();
                    }
                    ));
                    page.CloseComponent();
                    // The date filter exists only on the inactive tab. AllowClear is false because
                    // the bound value is a non-nullable DateTime, so the picker always holds a
                    // date (30 days before page start at first).
                    if (activeTab == DriversTabs.InActive)
                    {
                        page.OpenElement(24, "div");
                        page.AddAttribute(25, "class", "date-time-wrapper");
                        page.AddAttribute(26, "style", "flex-direction:row; align-items:center;");
                        page.AddAttribute(27, "b-dtgbk1zmgo");
                        page.AddMarkupContent(28, "<div b-dtgbk1zmgo>Не активен до : </div>\r\n                        ");
                        page.OpenComponent<DatePicker<DateTime>>(29);
                        page.AddAttribute(30, "Value", activeUntil);
                        // A picked date goes through ActiveDateChanged. That method stores it and
                        // also pushes it straight into the inactive list child.
                        page.AddAttribute(31, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, ActiveDateChanged));
                        page.AddAttribute(32, "Style", "box-shadow: 0px 0px 10px 0px #0000001A; border-radius:10px; height:42px");
                        page.AddAttribute(33, "AllowClear", false);
                        page.CloseComponent();
                        page.CloseElement();
                    }
                    page.CloseElement();
                    page.AddMarkupContent(34, "\r\n            ");
                    page.OpenElement(35, "div");
                    page.AddAttribute(36, "class", "o-card");
                    page.AddAttribute(37, "style", "padding-top:1px; height:55%;");
                    page.AddAttribute(38, "b-dtgbk1zmgo");
                    // Three-way choice of tab body. BotDriver gets the filters and table built
                    // here, InActive gets the inactive list child, and any other value, including
                    // NoBot, gets the no-bot list.
                    if (activeTab == DriversTabs.BotDriver)
                    {
                        page.OpenComponent<Space>(39);
                        page.AddAttribute(40, "Class", "main-space space-class");
                        page.AddAttribute(41, "Style", "gap:10px;");
                        page.AddAttribute(42, "ChildContent", (RenderFragment)((space) => {
                            space.OpenComponent<SpaceItem>(43);
                            space.AddAttribute(44, "ChildContent", (RenderFragment)((spaceItem) => {
                                // Shows the filtered total from the last driver query against the
                                // fleet-wide count. For example, with a filter that matches 12 of
                                // 240 drivers this reads "12 из 240".
                                spaceItem.AddContent(45, _total);
                                spaceItem.AddMarkupContent(46, " из ");
                                spaceItem.AddContent(47, allDriversCount);
                            }
                            ));
                            space.CloseComponent();
                            space.AddMarkupContent(48, "\r\n                        ");
                            space.OpenComponent<SpaceItem>(49);
                            space.AddAttribute(50, "Class", "space-item-class");
                            space.AddAttribute(51, "Style", "gap:20px; flex-flow:wrap;");
                            space.AddAttribute(52, "ChildContent", (RenderFragment)((spaceItem) => {
                                // The three filter toggles appear only when the user's settings
                                // grant self-employment access. The search box below is shown
                                // either way.
                                if (userData.Setting.SelfEmploymentAccess)
                                {
                                    spaceItem.OpenElement(53, "div");
                                    spaceItem.AddAttribute(54, "class", "d-flex align-items-center");
                                    spaceItem.AddAttribute(55, "style", "gap:4px;");
                                    spaceItem.AddAttribute(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => {withoutSelfEmployment();}));
                                    spaceItem.AddAttribute(57, "b-dtgbk1zmgo");
                                    // Filled icon only when the tri-state filter is exactly false.
                                    // Both null (no filter) and true show the outline icon.
                                    if (withEmployment != null && withEmployment == false)
                                    {
                                        spaceItem.OpenComponent<IconCheckFilled>(58);
                                        spaceItem.CloseComponent();
                                    }
                                    else
                                    {
                                        spaceItem.OpenComponent<IconCheck>(59);
                                        spaceItem.CloseComponent();
                                    }
                                    spaceItem.OpenElement(60, "div");
                                    spaceItem.AddAttribute(61, "class", "lbl-title-bold");
                                    spaceItem.AddAttribute(62, "style", "width:max-content");
                                    spaceItem.AddAttribute(63, "b-dtgbk1zmgo");
                                    spaceItem.AddMarkupContent(64, "\r\n                                        Только не самозанятый (");
                                    spaceItem.AddContent(65, employmentCountResult.NoEmploymentCount);
                                    spaceItem.AddMarkupContent(66, ")\r\n                                    ");
                                    spaceItem.CloseElement();
                                    spaceItem.CloseElement();
                                    spaceItem.OpenElement(67, "div");
                                    spaceItem.AddAttribute(68, "class", "d-flex align-items-center");
                                    spaceItem.AddAttribute(69, "style", "gap:4px;");
                                    spaceItem.AddAttribute(70, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => {withSelfEmployment();}));
                                    spaceItem.AddAttribute(71, "b-dtgbk1zmgo");
                                    // Mirror of the check above: filled only when withEmployment
                                    // is exactly true.
                                    if (withEmployment != null && withEmployment == true)
                                    {
                                        spaceItem.OpenComponent<IconCheckFilled>(72);
                                        spaceItem.CloseComponent();
                                    }
                                    else
                                    {
                                        spaceItem.OpenComponent<IconCheck>(73);
                                        spaceItem.CloseComponent();
                                    }
                                    spaceItem.OpenElement(74, "div");
                                    spaceItem.AddAttribute(75, "class", "lbl-title-bold");
                                    spaceItem.AddAttribute(76, "style", "width:max-content");
                                    spaceItem.AddAttribute(77, "b-dtgbk1zmgo");
                                    spaceItem.AddMarkupContent(78, "\r\n                                        Только самозанятый (");
                                    spaceItem.AddContent(79, employmentCountResult.EmploymentCount);
                                    spaceItem.AddMarkupContent(80, ")\r\n                                    ");
                                    spaceItem.CloseElement();
                                    spaceItem.CloseElement();
                                    spaceItem.OpenElement(81, "div");
                                    spaceItem.AddAttribute(82, "class", "d-flex align-items-center");
                                    spaceItem.AddAttribute(83, "style", "gap:4px;");
                                    spaceItem.AddAttribute(84, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => {withSelfCommitment();}));
                                    spaceItem.AddAttribute(85, "b-dtgbk1zmgo");
                                    // The commitent filter is a plain bool, independent of
                                    // withEmployment, so it can be on together with either
                                    // self-employment option.
                                    if (withCommitent)
                                    {
                                        spaceItem.OpenComponent<IconCheckFilled>(86);
                                        spaceItem.CloseComponent();
                                    }
                                    else
                                    {
                                        spaceItem.OpenComponent<IconCheck>(87);
                                        spaceItem.CloseComponent();
                                    }
                                    spaceItem.OpenElement(88, "div");
                                    spaceItem.AddAttribute(89, "class", "lbl-title-bold");
                                    spaceItem.AddAttribute(90, "style", "width:max-content");
                                    spaceItem.AddAttribute(91, "b-dtgbk1zmgo");
                                    spaceItem.AddMarkupContent(92, "\r\n                                        Только комитент (");
                                    spaceItem.AddContent(93, employmentCountResult.CommitentCount);
                                    spaceItem.AddMarkupContent(94, ")\r\n                                    ");
                                    spaceItem.CloseElement();
                                    spaceItem.CloseElement();
                                }
                                spaceItem.OpenElement(95, "div");
                                spaceItem.AddAttribute(96, "class", "d-flex align-items-center");
                                spaceItem.AddAttribute(97, "b-dtgbk1zmgo");
                                spaceItem.OpenComponent<SearchControl>(98);
                                spaceItem.AddAttribute(99, "Value", searchTextValue);
                                // OnSearch is passed as a plain Action, not an EventCallback, so
                                // running it does not re-render this page on its own. Any refresh
                                // after a search has to come from OnSearch itself.
                                spaceItem.AddAttribute(100, "OnSearch", (Action<string>)OnSearch);
                                spaceItem.AddAttribute(101, "WrapperStyle", "max-width:220px");
                                spaceItem.CloseComponent();
                                spaceItem.CloseElement();
                            }
                            ));
                            space.CloseComponent();
                        }
                        ));
                        page.CloseComponent();
                        page.OpenElement(102, "div");
                        page.AddAttribute(103, "class", "between-space-table");
                        page.AddAttribute(104, "b-dtgbk1zmgo");
                        // Paging happens on the server. Total, PageSize and PageIndex come from
                        // fields the load fills, and both page-index and page-size changes are
                        // sent to PageIndexChanged.
                        page.OpenComponent<Table<DriverInfoModel>>(105);
                        page.AddAttribute(106, "DataSource", items);
                        page.AddAttribute(107, "Responsive", true);
                        page.AddAttribute(108, "Loading", _loading);
                        page.AddAttribute(109, "Size", TableSize.Small);
                        page.AddAttribute(110, "Total", _total);
                        page.AddAttribute(111, "PageSize", _pageSize);
                        page.AddAttribute(112, "PageIndex", _pageIndex);
                        page.AddAttribute(113, "OnPageIndexChange", EventCallback.Factory.Create<PaginationEventArgs>(this, PageIndexChanged));
                        page.AddAttribute(114, "OnPageSizeChange", EventCallback.Factory.Create<PaginationEventArgs>(this, PageIndexChanged));
                        // The column block is a RenderFragment of DriverInfoModel. Every cell
                        // template below reads and edits its own row through context.
                        page.AddAttribute(115, "ChildContent", (RenderFragment<DriverInfoModel>)((context) => (columns) => {
                            columns.OpenComponent<PropertyColumn<DriverInfoModel, int>>(116);
                            columns.AddAttribute(117, "Property", (Expression<Func<DriverInfoModel, int>>)(c => c.Number));
                            columns.AddAttribute(118, "Title", "№");
                            columns.CloseComponent();
                            columns.AddMarkupContent(119, "\r\n                                ");
                            columns.OpenComponent<PropertyColumn<DriverInfoModel, string>>(120);
                            columns.AddAttribute(121, "Property", (Expression<Func<DriverInfoModel, string>>)(c => c.Name));
                            columns.AddAttribute(122, "Title", Strings.User);
                            columns.AddAttribute(123, "ChildContent", (RenderFragment)((cell) => {
                                cell.OpenElement(124, "div");
                                cell.AddAttribute(125, "class", "d-flex align-items-center justify-content-between");
                                cell.AddAttribute(126, "b-dtgbk1zmgo");
                                cell.OpenElement(127, "a");
                                // The name links to the driver profile only for users with the
                                // "driverProfile" role. Other users get an empty href.
                                cell.AddAttribute(128, "href", isHasRole("driverProfile") ? $"/driver/{context.Id}" : "");
                                cell.AddAttribute(129, "b-dtgbk1zmgo");
                                // An empty or null name shows as "---" so the link still has
                                // visible text.
                                cell.AddContent(130, string.IsNullOrEmpty(context.Name) ? "---" : context.Name);
                                cell.CloseElement();
                                cell.AddMarkupContent(131, "\r\n\r\n                                        ");
                                cell.OpenElement(132, "div");
                                cell.AddAttribute(133, "b-dtgbk1zmgo");
                                // Self-employment badge, three cases. True shows the standard icon
                                // with "Самозанят". False shows a red icon only when the row has a
                                // non-empty Pinfl. Null shows nothing.
                                if (context.SelfEmployment != null)
                                {
                                    if (context.SelfEmployment == true)
                                    {
                                        cell.OpenComponent<Tooltip>(134);
                                        cell.AddAttribute(135, "Placement", Placement.Top);
                                        cell.AddAttribute(136, "Title", "Самозанят");
                                        cell.AddAttribute(137, "ChildContent", (RenderFragment)((tooltip) => {
                                            tooltip.OpenElement(138, "div");
                                            tooltip.AddAttribute(139, "style", "margin-left:6px;");
                                            tooltip.AddAttribute(140, "b-dtgbk1zmgo");
                                            tooltip.OpenComponent<IconSelfEmployment>(141);
                                            tooltip.AddAttribute(142, "Driver", context);
                                            tooltip.CloseComponent();
                                            tooltip.CloseElement();
                                        }
                                        ));
                                        cell.CloseComponent();
                                    }
                                    else
                                    {
                                        if (!string.IsNullOrEmpty(context.Pinfl))
                                        {
                                            cell.OpenComponent<Tooltip>(143);
                                            cell.AddAttribute(144, "Placement", Placement.Top);
                                            cell.AddAttribute(145, "Title", "Не самозанят");
                                            cell.AddAttribute(146, "ChildContent", (RenderFragment)((tooltip) => {
                                                tooltip.OpenElement(147, "div");
                                                tooltip.AddAttribute(148, "style", "margin-left:6px;");
                                                tooltip.AddAttribute(149, "b-dtgbk1zmgo");
                                                tooltip.OpenComponent<IconSelfEmployment>(150);
                                                tooltip.AddAttribute(151, "FillColor", "#FF0000");
                                                tooltip.AddAttribute(152, "Driver", context);
                                                tooltip.CloseComponent();
                                                tooltip.CloseElement();
                                            }
                                            ));
                                            cell.CloseComponent();
                                        }
                                    }
                                }
                                // The commitent badge is checked separately from the
                                // self-employment badge, so a row can show both icons.
                                if (context.IsCommitent)
                                {
                                    cell.OpenComponent<Tooltip>(153);
                                    cell.AddAttribute(154, "Placement", Placement.Top);
                                    cell.AddAttribute(155, "Title", "Комитент");
                                    cell.AddAttribute(156, "ChildContent", (RenderFragment)((tooltip) => {
                                        tooltip.OpenElement(157, "div");
                                        tooltip.AddAttribute(158, "style", "margin-left:6px;");
                                        tooltip.AddAttribute(159, "b-dtgbk1zmgo");
                                        tooltip.OpenComponent<IconCommitent>(160);
                                        tooltip.AddAttribute(161, "Driver", context);
                                        tooltip.CloseComponent();
                                        tooltip.CloseElement();
                                    }
                                    ));
                                    cell.CloseComponent();
                                }
                                cell.CloseElement();
                                cell.CloseElement();
                            }));
                            columns.CloseComponent();
                            columns.AddMarkupContent(162, "\r\n                                ");
                            columns.OpenComponent<PropertyColumn<DriverInfoModel, string>>(163);
                            columns.AddAttribute(164, "Property", (Expression<Func<DriverInfoModel, string>>)(c => c.Phone));
                            columns.AddAttribute(165, "Title", "Номер телефона");
                            columns.CloseComponent();
                            // ForEats and its negation pick exactly one of two column sets: the
                            // editable ID column, or the two car columns.
                            if (userData.ForEats)
                            {
                                columns.OpenComponent<PropertyColumn<DriverInfoModel, string>>(166);
                                columns.AddAttribute(167, "Property", (Expression<Func<DriverInfoModel, string>>)(c => c.ApiId));
                                columns.AddAttribute(168, "Title", "ID");
                                columns.AddAttribute(169, "ChildContent", (RenderFragment)((cell) => {
                                    // The input appears only for the row whose Id matches
                                    // editDriverId, and only in ApiId mode. Because editDriverId
                                    // is one shared field, at most one cell is in edit mode at a
                                    // time.
                                    if (editDriverId == context.Id && editMode == EditMode.ApiId)
                                    {
                                        cell.OpenComponent<Input<string>>(170);
                                        cell.AddAttribute(171, "Type", "text");
                                        cell.AddAttribute(172, "Style", "width:50px;");
                                        cell.AddAttribute(173, "OnBlur", EventCallback.Factory.Create<FocusEventArgs>(this, stopEdit));
                                        cell.AddAttribute(174, "OnPressEnter", EventCallback.Factory.Create<KeyboardEventArgs>(this, stopEdit));
                                        cell.AddAttribute(175, "AutoFocus", true);
                                        cell.AddAttribute(176, "Value", context.ApiId);
                                        // Two-way binding writes each change straight into the
                                        // row's ApiId. The row already holds the typed text when
                                        // stopEdit runs on blur or Enter.
                                        cell.AddAttribute(177, "ValueChanged", EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, value => context.ApiId = value, context.ApiId)));
                                        cell.AddAttribute(178, "ValueExpression", (Expression<Func<string>>)(() => context.ApiId));
                                        cell.CloseComponent();
                                    }
                                    else
                                    {
                                        cell.OpenElement(179, "div");
                                        cell.AddAttribute(180, "class", "editable-cell-value-wrap");
                                        cell.AddAttribute(181, "style", "padding-right:24px");
                                        // A click only records which row and which field to edit.
                                        // The EventCallback re-renders the page afterwards, and
                                        // that render swaps this div for the input.
                                        cell.AddAttribute(182, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => {startEdit(context.Id, EditMode.ApiId);}));
                                        cell.AddAttribute(183, "b-dtgbk1zmgo");
                                        cell.AddContent(184, string.IsNullOrEmpty(context.ApiId) ? "---" : context.ApiId);
                                        cell.CloseElement();
                                    }
                                }));
                                columns.CloseComponent();
                            }
                            if (!userData.ForEats)
                            {
                                columns.OpenComponent<PropertyColumn<DriverInfoModel, string>>(185);
                                columns.AddAttribute(186, "Property", (Expression<Func<DriverInfoModel, string>>)(c => c.CarNumber));
                                columns.AddAttribute(187, "Title", "Номер машины");
                                columns.CloseComponent();
                                columns.AddMarkupContent(188, "\r\n                                    ");
                                columns.OpenComponent<PropertyColumn<DriverInfoModel, string>>(189);
                                columns.AddAttribute(190, "Property", (Expression<Func<DriverInfoModel, string>>)(c => c.CarModel));
                                columns.AddAttribute(191, "Title", "Модель машины");
                                columns.CloseComponent();
                            }
                            columns.OpenComponent<PropertyColumn<DriverInfoModel, int>>(192);
                            columns.AddAttribute(193, "Property", (Expression<Func<DriverInfoModel, int>>)(c => c.FinePercent));
                            columns.AddAttribute(194, "Title", "Штраф");
                            columns.AddAttribute(195, "ChildContent", (RenderFragment)((cell) => {
                                // Same edit-in-place pattern as the ID column, applied to
                                // FinePercent. stopEdit compares the value against OldFinePercent
                                // to decide whether to send it.
                                if (editDriverId == context.Id && editMode == EditMode.Fine)
                                {
                                    cell.OpenComponent<Input<int>>(196);
                                    cell.AddAttribute(197, "Type", "text");
                                    cell.AddAttribute(198, "Style", "width:50px;");
                                    cell.AddAttribute(199, "OnBlur", EventCallback.Factory.Create<FocusEventArgs>(this, stopEdit));
                                    cell.AddAttribute(200, "OnPressEnter", EventCallback.Factory.Create<KeyboardEventArgs>(this, stopEdit));
                                    cell.AddAttribute(201, "AutoFocus", true);
                                    cell.AddAttribute(202, "Value", context.FinePercent);
                                    // The bound int is written into the row on every change. A
                                    // value outside 0–100 is only rolled back later, in stopEdit.
                                    cell.AddAttribute(203, "ValueChanged", EventCallback.Factory.Create<int>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, value => context.FinePercent = value, context.FinePercent)));
                                    cell.AddAttribute(204, "ValueExpression", (Expression<Func<int>>)(() => context.FinePercent));
                                    cell.CloseComponent();
                                }
                                else
                                {
                                    cell.OpenElement(205, "div");
                                    cell.AddAttribute(206, "class", "editable-cell-value-wrap");
                                    cell.AddAttribute(207, "style", "padding-right:24px");
                                    cell.AddAttribute(208, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => {startEdit(context.Id, EditMode.Fine);}));
                                    cell.AddAttribute(209, "b-dtgbk1zmgo");
                                    // Read-only display with a percent suffix: a FinePercent of 15
                                    // renders as "15 %".
                                    cell.AddContent(210, context.FinePercent);
                                    cell.AddMarkupContent(211, " %\r\n                                        ");
                                    cell.CloseElement();
                                }
                            }));
                            columns.CloseComponent();
                            columns.AddMarkupContent(212, "\r\n                                ");
                            columns.OpenComponent<PropertyColumn<DriverInfoModel, decimal>>(213);
                            columns.AddAttribute(214, "Property", (Expression<Func<DriverInfoModel, decimal>>)(c => c.Balance));
                            columns.AddAttribute(215, "Title", "Баланс");
                            // The "#,##0" format groups thousands and drops decimals. For example,
                            // 1234567 renders as 1,234,567, with the separator taken from the
                            // current culture.
                            columns.AddAttribute(216, "Format", "#,##0");
                            columns.CloseComponent();
                            // The lock column is added only when the user's settings allow
                            // locking. The icon follows IsChargeLocked, which lockUnlockClicked
                            // changes before its API call returns.
                            if (userData.Setting.IsLockUserAccess)
                            {
                                columns.OpenComponent<PropertyColumn<DriverInfoModel, bool>>(217);
                                columns.AddAttribute(218, "Property", (Expression<Func<DriverInfoModel, bool>>)(c => c.IsChargeLocked));
                                columns.AddAttribute(219, "Title", "Снять деньги");
                                columns.AddAttribute(220, "ChildContent", (RenderFragment)((cell) => {
                                    cell.OpenElement(221, "div");
                                    cell.AddAttribute(222, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => {return lockUnlockClicked(context);}));
                                    cell.AddAttribute(223, "b-dtgbk1zmgo");
                                    if (context.IsChargeLocked)
                                    {
                                        cell.OpenComponent<IconLock>(224);
                                        cell.CloseComponent();
                                    }
                                    else
                                    {
                                        cell.OpenComponent<IconUnLock>(225);
                                        cell.CloseComponent();
                                    }
                                    cell.CloseElement();
                                }));
                                columns.CloseComponent();
                            }
                            columns.OpenComponent<PropertyColumn<DriverInfoModel, decimal>>(226);
                            columns.AddAttribute(227, "Property", (Expression<Func<DriverInfoModel, decimal>>)(c => c.Balance));
                            columns.AddAttribute(228, "Title", "Yandex");
                            columns.AddAttribute(229, "ChildContent", (RenderFragment)((cell) => {
                                // Builds an external driver-details link from the row's DriverId
                                // and the user's ParkId. The link opens in a new browser tab.
                                string url = $"https://fleet.yandex.ru/drivers/{context.DriverId}/details?park_id={userData.ParkId}";
                                cell.OpenElement(230, "a");
                                cell.AddAttribute(231, "href", url);
                                cell.AddAttribute(232, "target", "_blank");
                                cell.AddAttribute(233, "b-dtgbk1zmgo");
                                cell.AddMarkupContent(234, "Инфо");
                                cell.CloseElement();
                            }));
                            columns.CloseComponent();
                        }
                        ));
                        // Swaps the table's default pager for a Pagination component with an extra
                        // CSS class. It forwards the table's own onChange, so page changes still
                        // go through the table's paging.
                        page.AddAttribute(235, "PaginationTemplate", (RenderFragment<(int pageSize, int current, int total, string className, EventCallback<PaginationEventArgs> onChange)>)((context) => (pager) => {
                            pager.OpenComponent<Pagination>(236);
                            pager.AddAttribute(237, "Class", context.className + " my-custom-pagination");
                            pager.AddAttribute(238, "Total", context.total);
                            pager.AddAttribute(239, "PageSize", context.pageSize);
                            pager.AddAttribute(240, "Current", context.current);
                            pager.AddAttribute(241, "OnChange", EventCallback.Factory.Create<PaginationEventArgs>(this, context.onChange));
                            pager.CloseComponent();
                        }
                        ));
                        page.CloseComponent();
                        page.CloseElement();
                    }
                    else if (activeTab == DriversTabs.InActive)
                    {
                        // The inactive list gets the current activeUntil as a parameter. The
                        // captured reference also lets ActiveDateChanged call it directly.
                        page.OpenComponent<InActiveDriversListPage>(242);
                        page.AddAttribute(243, "ActiveUntil", activeUntil);
                        page.AddComponentReferenceCapture(244, (value) => {
                            inActiveDriversListPage = (InActiveDriversListPage)value;
                        }
                        );
                        page.CloseComponent();
                    }
                    else
                    {
                        // The no-bot list gets no parameters from this page.
                        page.OpenComponent<NoBotDriversListPage>(245);
                        page.CloseComponent();
                    }
                    page.CloseElement();
                }
            }
            ));
            builder.CloseComponent();
        }

        /// <summary>
        /// Runs as async void. It marks the page as loading, reads the login info, then either
        /// redirects or records the park before calling ChangeStates and setting the paging and
        /// date defaults.
        /// </summary>
        protected override async void OnInitialized()
        {
            _loading = true;

            // The cookie login decides the redirect. An empty Name with a known user name sends
            // the user to "/parks". An empty Name with no user name stays on the page without
            // choosing a park.
            var login = await cookies.GetLoginInfo();

            /////IF PARAMS IS NULL 
            if (string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(login.UserName))
            {
                // The two false arguments mean no full page reload and no replacement of the
                // history entry.
                navigaton.NavigateTo("/parks", false, false);
            }
            else if (!string.IsNullOrEmpty(Name))
            {
                // Only a non-empty Name reaches this line, so the null fallback never applies
                // here. The name is stored as the current park through StaticDatas.
                Utils.StaticDatas.StaticDatas.SetPark(Name ?? "");
            }

            ChangeStates();


            // Ten rows per page. The inactive filter starts 30 days before the current local time;
            // a page opened at 14:00 starts the filter at 14:00 thirty days earlier.
            _pageSize = 10;
            activeUntil = DateTime.Now.AddDays(-30);
            base.OnInitialized();
        }

        /// <summary>
        /// Overrides the base LoadData. It renders once so the table shows its loading state,
        /// fetches the fleet-wide count, then fetches one page using _pageSkip, _pageSize, the
        /// search text and both filters.
        /// </summary>
        protected override async void LoadData()
        {
            _loading = true;
            try
            {
                StateHasChanged();
                // The overall count is fetched before the page query and assigned on its own. It
                // can already be updated when a later step throws.
                allDriversCount = (await fleetApi.DriverCount()).Data;

                var result = await driverApi.Drivers(_pageSkip, _pageSize, searchTextValue, true, withEmployment, withCommitent);

               
                // A response with no Data gives an empty page: no rows, a total of 0 and zeroed
                // filter counts, so the table and counters render rather than fail.
                items = result.Data?.Drivers ?? new List<DriverInfoModel>();
                _total = result.Data?.Total ?? 0;
                employmentCountResult = result.Data?.Employment ?? new DriverEmploymentCount();
               
                _loading = false;
                StateHasChanged();
            }
            catch (Exception ex)
            {
                // Errors are logged here. The page keeps whatever items and counts it had before
                // and leaves its loading state.
                SentryLogger.Error(ex, "DriverListPage.LoadData");
                _loading = false;
                StateHasChanged();
            }
        }
        /// <summary>
        /// Accepts object because of MyTab's callback type. A value that is not a DriversTabs is
        /// ignored, yet the page still re-renders. Switching tabs does not call LoadData here.
        /// </summary>
        private void ActiveteTab(object tab)
        {
            if (tab is DriversTabs dtab)
            {
                if (activeTab != dtab)
                {

                    activeTab = dtab;
                }
            }

            StateHasChanged();
        }

        /// <summary>
        /// Shared between the date picker and the inactive list's ActiveUntil parameter.
        /// OnInitialized sets it, and ActiveDateChanged updates it.
        /// </summary>
        DateTime activeUntil;
        /// <summary>
        /// Stores the date and calls the child's ActiveDateChanged directly, if the child exists.
        /// The re-render that follows also passes the same date as its parameter.
        /// </summary>
        void ActiveDateChanged(DateTime dateTime)
        {
            try
            {
                activeUntil = dateTime;
                if (inActiveDriversListPage != null)
                {

                    inActiveDriversListPage.ActiveDateChanged(dateTime);
                }

                StateHasChanged();
            }
            catch (Exception ex)
            {
                SentryLogger.Error(ex, "DriverInfoPage.ActiveDateChanged");
            }
        }

        /// <summary>
        /// Adds a percent sign, for example 15 becomes "15%".
        /// </summary>
        private string FormatPercent(int value) => $"{value}%";
        /// <summary>
        /// Removes every "%" character, for example "15%" becomes "15".
        /// </summary>
        private string ParsePercent(string value) => value.Replace("%", "");

        /// <summary>
        /// Flips the charge lock locally before the request, so the icon changes at once. Every
        /// loaded row with the same DriverId gets the same value, then the new state is sent by
        /// DriverId. A refused change flips those rows back.
        /// </summary>
        async Task lockUnlockClicked(DriverInfoModel model)
        {
            model.IsChargeLocked = !model.IsChargeLocked;

            this.items.Where(w => w.DriverId == model.DriverId).ToList().ForEach(f =>
            {
               
                f.IsChargeLocked = model.IsChargeLocked;
            });


            // The request is built after the local flip, so it carries the new state, not the one
            // the user saw before clicking.
            DriverLockRequest data = new DriverLockRequest() { DriverId = model.DriverId, IsChargeLocked = model.IsChargeLocked };
            var result = await driverApi.Lock(data);

            if (result.IsSuccess)
            {
                Notice.Success("Изменение успешно сохранено");
            }
            else
            {
                // The rollback sets each matching row to the opposite of the value that was sent,
                // which is the state before the click. Example: a locked row (true) sends false,
                // and on failure goes back to true.
                this.items.Where(w => w.DriverId == model.DriverId).ToList().ForEach(f => f.IsChargeLocked = !data.IsChargeLocked);
                Notice.Error(new Exception(result.Message));
            }

            StateHasChanged();

        }

        /// <summary>
        /// Stores only the row Id and the field. It does not save a cell that was already open, and
        /// that cell's typed value stays in its row.
        /// </summary>
        private void startEdit(int id, EditMode editMode)
        {
            editDriverId = id;
            this.editMode = editMode;
        }
        /// <summary>
        /// Looks up the row under edit by Id. If no row matches, for example when editDriverId is
        /// already 0, nothing is sent and the edit state is just cleared.
        /// </summary>
        private async Task stopEdit()
        {
            var editedData = items.FirstOrDefault(x => x.Id == editDriverId);
            if (editedData != null)
            {
                if (editMode == EditMode.Fine)
                {

                    // An unchanged fine closes the editor with no request. The comparison uses
                    // OldFinePercent, the last value known to be saved.
                    if (editedData.FinePercent == editedData.OldFinePercent)
                    {
                        editDriverId = 0;
                        return;
                    }

                    // Only 0 to 100 inclusive is sent. A value such as 150 is reset to
                    // OldFinePercent with no request or notice, while 20 is sent by DriverId.
                    if (editedData.FinePercent >= 0 && editedData.FinePercent <= 100)
                    {
                        DriverFineRequest data = new DriverFineRequest() { DriverId = editedData.DriverId, FinePercent = editedData.FinePercent };
                        var result = await driverApi.Fine(data);

                        if (result.IsSuccess)
                        {
                            // Only a successful save moves OldFinePercent. After a failure the row
                            // keeps the rejected value, and the next edit is still compared
                            // against the last saved one.
                            editedData.OldFinePercent = editedData.FinePercent;
                            Notice.Success("Изменение успешно сохранено");
                        }
                        else
                        {
                            // A failed save leaves the typed fine in the row, so it shows until
                            // the next load replaces items.
                            Notice.Error(new Exception(result.Message));
                        }
                    }
                    else
                    {
                        editedData.FinePercent = editedData.OldFinePercent;
                    }
                }

                else if (editMode == EditMode.ApiId)
                {
                    // Cleans the ID before sending: null becomes empty, outer whitespace is
                    // trimmed, and inner line breaks are removed. For example, " 4\r\n2 " becomes
                    // "42".
                    editedData.ApiId = (editedData.ApiId ?? "").Trim().Replace("\n", "").Replace("\r", "");
                    // Unlike the fine and lock calls, which use DriverId, this request uses the
                    // row's Id. It is sent even when the ID has not changed.
                    var data = new DriverApiIdRequest() { Id = editedData.Id, ApiId = editedData.ApiId };
                    var result = await driverApi.ApiId(data);

                    if (result.IsSuccess)
                    {
                        Notice.Success("Изменение успешно сохранено");
                    }
                    else
                    {
                        Notice.Error(new Exception(result.Message));
                    }
                }
            }

            // Clearing editDriverId closes the input on the render that follows the awaited
            // handler, because a cell shows an input only while editDriverId equals its row's Id.
            editDriverId = 0;
        }

        /// <summary>
        /// Names the field being edited in place. None is the default, so editMode starts as None.
        /// </summary>
        private enum EditMode
        {
            None, Fine, ApiId
        };

        /// <summary>
        /// 0 means no cell is open. Every cell template compares this value with its row's Id.
        /// </summary>
        int editDriverId = 0;
        EditMode editMode;

        /// <summary>
        /// Sets the self-employed filter to true, switching from false if the other option is on.
        /// A second click on the active option clears it to null, which removes the filter.
        /// </summary>
        private void withSelfEmployment()
        {
            if (withEmployment != true)
                withEmployment = true;
            else
                withEmployment = null;
            // Each filter change calls ClearAndLoadData, so the filters feed the next driver query
            // rather than being applied to the rows already loaded.
            ClearAndLoadData();
        }
        /// <summary>
        /// Same as withSelfEmployment but sets false. When the filter is already true, a click here
        /// switches it to false.
        /// </summary>
        private void withoutSelfEmployment()
        {
            if (withEmployment != false)
                withEmployment = false;
            else
                withEmployment = null;
            ClearAndLoadData();
        }
        /// <summary>
        /// Turns the commitent filter on and off. It does not touch withEmployment, so it can
        /// combine with either self-employment option.
        /// </summary>
        private void withSelfCommitment()
        {
            withCommitent = !withCommitent;
            ClearAndLoadData();
        }
        /// <summary>
        /// Tri-state filter passed to the driver query. null means no filter, true means only
        /// self-employed, and false means only not self-employed. The two click handlers above move
        /// between these values.
        /// </summary>
        bool? withEmployment = null;
        bool withCommitent = false;

        /// <summary>
        /// Fleet-wide driver count from fleetApi. It stays 0 until the first LoadData assigns it.
        /// </summary>
        int allDriversCount = 0;
    }
}
