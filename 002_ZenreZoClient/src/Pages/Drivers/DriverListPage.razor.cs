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
    [Authorize(Roles = "drivers")]
    [Route("/drivers")]
    [Route("/drivers/{Name}")]
    [Route("/")]
    public class DriverListPage : BaseRazorComponent
    {

        [Inject]
        NavigationManager navigaton { get; set; }

        [Inject]
        DriverApiService driverApi { get; set; }

        [Inject]
        FleetApiService fleetApi { get; set; }


        [Inject]
        ModalService _modalService { get; set; }

        [Parameter]
        public string Name { get; set; } = "";

        DriverInfoModel userDetailModal;

        List<DriverInfoModel> items = new List<DriverInfoModel>();

        DriverEmploymentCount employmentCountResult = new DriverEmploymentCount();
        DriversTabs activeTab;
        InActiveDriversListPage inActiveDriversListPage;
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<RoleDirector>(0);
            __builder.AddAttribute(1, "Role", RoleEnums.driver);
            __builder.AddAttribute(2, "Page", (RenderFragment)((__builder2) => {
                // Nothing inside the role wrapper renders until userData is available, because the
                // columns and filters below read its settings.
                if (userData != null)
                {
                    __builder2.OpenElement(3, "div");
                    __builder2.AddAttribute(4, "class", "tab-wrapper");
                    __builder2.AddAttribute(5, "b-dtgbk1zmgo");
                    __builder2.OpenComponent<MyTab>(6);
                    __builder2.AddAttribute(7, "ActiveTab", activeTab);
                    __builder2.AddAttribute(8, "ChangeTab", EventCallback.Factory.Create<object>(this, ActiveteTab));
                    __builder2.AddAttribute(9, "Rectangular", true);
                    __builder2.AddAttribute(10, "WrapperClass", "my-custom-mobile-tab");
                    __builder2.AddAttribute(11, "Style", "width:100%;");
                    __builder2.AddAttribute(12, "MyTabItemm", (RenderFragment)((__builder3) => {
                        __builder3.OpenComponent<MyTabItem>(13);
                        __builder3.AddAttribute(14, "Tab", DriversTabs.BotDriver);
                        __builder3.AddAttribute(15, "Style", "font-size:14px;");
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(16, "\r\n                         ");
                        __builder3.OpenComponent<MyTabItem>(17);
                        __builder3.AddAttribute(18, "Tab", DriversTabs.NoBot);
                        __builder3.AddAttribute(19, "Style", "font-size:14px;");
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(20, "\r\n                         ");
                        __builder3.OpenComponent<MyTabItem>(21);
                        __builder3.AddAttribute(22, "Tab", DriversTabs.InActive);
                        __builder3.AddAttribute(23, "Style", "font-size:14px;");
                        __builder3.CloseComponent();
                    }
                    ));
                    __builder2.CloseComponent();
                    // The date picker sits in the tab bar and is shown only for the inactive tab.
                    // AllowClear is false so the value is never cleared to empty.
                    if (activeTab == DriversTabs.InActive)
                    {
                        __builder2.OpenElement(24, "div");
                        __builder2.AddAttribute(25, "class", "date-time-wrapper");
                        __builder2.AddAttribute(26, "style", "flex-direction:row; align-items:center;");
                        __builder2.AddAttribute(27, "b-dtgbk1zmgo");
                        __builder2.AddMarkupContent(28, "<div b-dtgbk1zmgo>Не активен до : </div>\r\n                        ");
                        __builder2.OpenComponent<DatePicker<DateTime>>(29);
                        __builder2.AddAttribute(30, "Value", activeUntil);
                        __builder2.AddAttribute(31, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, ActiveDateChanged));
                        __builder2.AddAttribute(32, "Style", "box-shadow: 0px 0px 10px 0px #0000001A; border-radius:10px; height:42px");
                        __builder2.AddAttribute(33, "AllowClear", false);
                        __builder2.CloseComponent();
                        __builder2.CloseElement();
                    }
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(34, "\r\n            ");
                    __builder2.OpenElement(35, "div");
                    __builder2.AddAttribute(36, "class", "o-card");
                    __builder2.AddAttribute(37, "style", "padding-top:1px; height:55%;");
                    __builder2.AddAttribute(38, "b-dtgbk1zmgo");
                    // Only the bot-connected tab is rendered here. The other two tabs are separate
                    // components with their own data loading.
                    if (activeTab == DriversTabs.BotDriver)
                    {
                        __builder2.OpenComponent<Space>(39);
                        __builder2.AddAttribute(40, "Class", "main-space space-class");
                        __builder2.AddAttribute(41, "Style", "gap:10px;");
                        __builder2.AddAttribute(42, "ChildContent", (RenderFragment)((__builder3) => {
                            __builder3.OpenComponent<SpaceItem>(43);
                            __builder3.AddAttribute(44, "ChildContent", (RenderFragment)((__builder4) => {
                                // Shows the filtered total from the last load against the
                                // fleet-wide count.
                                __builder4.AddContent(45, _total);
                                __builder4.AddMarkupContent(46, " из ");
                                __builder4.AddContent(47, allDriversCount);
                            }
                            ));
                            __builder3.CloseComponent();
                            __builder3.AddMarkupContent(48, "\r\n                        ");
                            __builder3.OpenComponent<SpaceItem>(49);
                            __builder3.AddAttribute(50, "Class", "space-item-class");
                            __builder3.AddAttribute(51, "Style", "gap:20px; flex-flow:wrap;");
                            __builder3.AddAttribute(52, "ChildContent", (RenderFragment)((__builder4) => {
                                // The three tax-status filters appear only when the user's
                                // settings grant self-employment access. The search box is shown
                                // either way.
                                if (userData.Setting.SelfEmploymentAccess)
                                {
                                    __builder4.OpenElement(53, "div");
                                    __builder4.AddAttribute(54, "class", "d-flex align-items-center");
                                    __builder4.AddAttribute(55, "style", "gap:4px;");
                                    __builder4.AddAttribute(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => {withoutSelfEmployment();}));
                                    __builder4.AddAttribute(57, "b-dtgbk1zmgo");
                                    // The filled check shows only for an explicit false. Null
                                    // shows the empty check on both options.
                                    if (withEmployment != null && withEmployment == false)
                                    {
                                        __builder4.OpenComponent<IconCheckFilled>(58);
                                        __builder4.CloseComponent();
                                    }
                                    else
                                    {
                                        __builder4.OpenComponent<IconCheck>(59);
                                        __builder4.CloseComponent();
                                    }
                                    __builder4.OpenElement(60, "div");
                                    __builder4.AddAttribute(61, "class", "lbl-title-bold");
                                    __builder4.AddAttribute(62, "style", "width:max-content");
                                    __builder4.AddAttribute(63, "b-dtgbk1zmgo");
                                    __builder4.AddMarkupContent(64, "\r\n                                        Только не самозанятый (");
                                    __builder4.AddContent(65, employmentCountResult.NoEmploymentCount);
                                    __builder4.AddMarkupContent(66, ")\r\n                                    ");
                                    __builder4.CloseElement();
                                    __builder4.CloseElement();
                                    __builder4.OpenElement(67, "div");
                                    __builder4.AddAttribute(68, "class", "d-flex align-items-center");
                                    __builder4.AddAttribute(69, "style", "gap:4px;");
                                    __builder4.AddAttribute(70, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => {withSelfEmployment();}));
                                    __builder4.AddAttribute(71, "b-dtgbk1zmgo");
                                    if (withEmployment != null && withEmployment == true)
                                    {
                                        __builder4.OpenComponent<IconCheckFilled>(72);
                                        __builder4.CloseComponent();
                                    }
                                    else
                                    {
                                        __builder4.OpenComponent<IconCheck>(73);
                                        __builder4.CloseComponent();
                                    }
                                    __builder4.OpenElement(74, "div");
                                    __builder4.AddAttribute(75, "class", "lbl-title-bold");
                                    __builder4.AddAttribute(76, "style", "width:max-content");
                                    __builder4.AddAttribute(77, "b-dtgbk1zmgo");
                                    __builder4.AddMarkupContent(78, "\r\n                                        Только самозанятый (");
                                    __builder4.AddContent(79, employmentCountResult.EmploymentCount);
                                    __builder4.AddMarkupContent(80, ")\r\n                                    ");
                                    __builder4.CloseElement();
                                    __builder4.CloseElement();
                                    __builder4.OpenElement(81, "div");
                                    __builder4.AddAttribute(82, "class", "d-flex align-items-center");
                                    __builder4.AddAttribute(83, "style", "gap:4px;");
                                    __builder4.AddAttribute(84, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => {withSelfCommitment();}));
                                    __builder4.AddAttribute(85, "b-dtgbk1zmgo");
                                    if (withCommitent)
                                    {
                                        __builder4.OpenComponent<IconCheckFilled>(86);
                                        __builder4.CloseComponent();
                                    }
                                    else
                                    {
                                        __builder4.OpenComponent<IconCheck>(87);
                                        __builder4.CloseComponent();
                                    }
                                    __builder4.OpenElement(88, "div");
                                    __builder4.AddAttribute(89, "class", "lbl-title-bold");
                                    __builder4.AddAttribute(90, "style", "width:max-content");
                                    __builder4.AddAttribute(91, "b-dtgbk1zmgo");
                                    __builder4.AddMarkupContent(92, "\r\n                                        Только комитент (");
                                    __builder4.AddContent(93, employmentCountResult.CommitentCount);
                                    __builder4.AddMarkupContent(94, ")\r\n                                    ");
                                    __builder4.CloseElement();
                                    __builder4.CloseElement();
                                }
                                __builder4.OpenElement(95, "div");
                                __builder4.AddAttribute(96, "class", "d-flex align-items-center");
                                __builder4.AddAttribute(97, "b-dtgbk1zmgo");
                                __builder4.OpenComponent<SearchControl>(98);
                                __builder4.AddAttribute(99, "Value", searchTextValue);
                                __builder4.AddAttribute(100, "OnSearch", (Action<string>)OnSearch);
                                __builder4.AddAttribute(101, "WrapperStyle", "max-width:220px");
                                __builder4.CloseComponent();
                                __builder4.CloseElement();
                            }
                            ));
                            __builder3.CloseComponent();
                        }
                        ));
                        __builder2.CloseComponent();
                        __builder2.OpenElement(102, "div");
                        __builder2.AddAttribute(103, "class", "between-space-table");
                        __builder2.AddAttribute(104, "b-dtgbk1zmgo");
                        __builder2.OpenComponent<Table<DriverInfoModel>>(105);
                        __builder2.AddAttribute(106, "DataSource", items);
                        __builder2.AddAttribute(107, "Responsive", true);
                        __builder2.AddAttribute(108, "Loading", _loading);
                        __builder2.AddAttribute(109, "Size", TableSize.Small);
                        // The table only renders the rows it is given, and Total drives the page
                        // count. Each page change reloads from the server.
                        __builder2.AddAttribute(110, "Total", _total);
                        __builder2.AddAttribute(111, "PageSize", _pageSize);
                        __builder2.AddAttribute(112, "PageIndex", _pageIndex);
                        // Page index and page size changes go to the same handler.
                        __builder2.AddAttribute(113, "OnPageIndexChange", EventCallback.Factory.Create<PaginationEventArgs>(this, PageIndexChanged));
                        __builder2.AddAttribute(114, "OnPageSizeChange", EventCallback.Factory.Create<PaginationEventArgs>(this, PageIndexChanged));
                        __builder2.AddAttribute(115, "ChildContent", (RenderFragment<DriverInfoModel>)((context) => (__builder3) => {
                            __builder3.OpenComponent<PropertyColumn<DriverInfoModel, int>>(116);
                            __builder3.AddAttribute(117, "Property", (Expression<Func<DriverInfoModel, int>>)(c => c.Number));
                            __builder3.AddAttribute(118, "Title", "№");
                            __builder3.CloseComponent();
                            __builder3.AddMarkupContent(119, "\r\n                                ");
                            __builder3.OpenComponent<PropertyColumn<DriverInfoModel, string>>(120);
                            __builder3.AddAttribute(121, "Property", (Expression<Func<DriverInfoModel, string>>)(c => c.Name));
                            __builder3.AddAttribute(122, "Title", Strings.User);
                            __builder3.AddAttribute(123, "ChildContent", (RenderFragment)((__builder4) => {
                                __builder4.OpenElement(124, "div");
                                __builder4.AddAttribute(125, "class", "d-flex align-items-center justify-content-between");
                                __builder4.AddAttribute(126, "b-dtgbk1zmgo");
                                __builder4.OpenElement(127, "a");
                                // Without the driverProfile role the name still renders as a link,
                                // but with an empty href.
                                __builder4.AddAttribute(128, "href", isHasRole("driverProfile") ? $"/driver/{context.Id}" : "");
                                __builder4.AddAttribute(129, "b-dtgbk1zmgo");
                                __builder4.AddContent(130, string.IsNullOrEmpty(context.Name) ? "---" : context.Name);
                                __builder4.CloseElement();
                                __builder4.AddMarkupContent(131, "\r\n\r\n                                        ");
                                __builder4.OpenElement(132, "div");
                                __builder4.AddAttribute(133, "b-dtgbk1zmgo");
                                // A null SelfEmployment shows no icon. True shows the
                                // self-employed icon. False shows a red icon only when a Pinfl is
                                // present.
                                if (context.SelfEmployment != null)
                                {
                                    if (context.SelfEmployment == true)
                                    {
                                        __builder4.OpenComponent<Tooltip>(134);
                                        __builder4.AddAttribute(135, "Placement", Placement.Top);
                                        __builder4.AddAttribute(136, "Title", "Самозанят");
                                        __builder4.AddAttribute(137, "ChildContent", (RenderFragment)((__builder5) => {
                                            __builder5.OpenElement(138, "div");
                                            __builder5.AddAttribute(139, "style", "margin-left:6px;");
                                            __builder5.AddAttribute(140, "b-dtgbk1zmgo");
                                            __builder5.OpenComponent<IconSelfEmployment>(141);
                                            __builder5.AddAttribute(142, "Driver", context);
                                            __builder5.CloseComponent();
                                            __builder5.CloseElement();
                                        }
                                        ));
                                        __builder4.CloseComponent();
                                    }
                                    else
                                    {
                                        if (!string.IsNullOrEmpty(context.Pinfl))
                                        {
                                            __builder4.OpenComponent<Tooltip>(143);
                                            __builder4.AddAttribute(144, "Placement", Placement.Top);
                                            __builder4.AddAttribute(145, "Title", "Не самозанят");
                                            __builder4.AddAttribute(146, "ChildContent", (RenderFragment)((__builder5) => {
                                                __builder5.OpenElement(147, "div");
                                                __builder5.AddAttribute(148, "style", "margin-left:6px;");
                                                __builder5.AddAttribute(149, "b-dtgbk1zmgo");
                                                __builder5.OpenComponent<IconSelfEmployment>(150);
                                                __builder5.AddAttribute(151, "FillColor", "#FF0000");
                                                __builder5.AddAttribute(152, "Driver", context);
                                                __builder5.CloseComponent();
                                                __builder5.CloseElement();
                                            }
                                            ));
                                            __builder4.CloseComponent();
                                        }
                                    }
                                }
                                if (context.IsCommitent)
                                {
                                    __builder4.OpenComponent<Tooltip>(153);
                                    __builder4.AddAttribute(154, "Placement", Placement.Top);
                                    __builder4.AddAttribute(155, "Title", "Комитент");
                                    __builder4.AddAttribute(156, "ChildContent", (RenderFragment)((__builder5) => {
                                        __builder5.OpenElement(157, "div");
                                        __builder5.AddAttribute(158, "style", "margin-left:6px;");
                                        __builder5.AddAttribute(159, "b-dtgbk1zmgo");
                                        __builder5.OpenComponent<IconCommitent>(160);
                                        __builder5.AddAttribute(161, "Driver", context);
                                        __builder5.CloseComponent();
                                        __builder5.CloseElement();
                                    }
                                    ));
                                    __builder4.CloseComponent();
                                }
                                __builder4.CloseElement();
                                __builder4.CloseElement();
                            }));
                            __builder3.CloseComponent();
                            __builder3.AddMarkupContent(162, "\r\n                                ");
                            __builder3.OpenComponent<PropertyColumn<DriverInfoModel, string>>(163);
                            __builder3.AddAttribute(164, "Property", (Expression<Func<DriverInfoModel, string>>)(c => c.Phone));
                            __builder3.AddAttribute(165, "Title", "Номер телефона");
                            __builder3.CloseComponent();
                            // Accounts flagged ForEats get an editable ID column. All other
                            // accounts get car number and model columns instead.
                            if (userData.ForEats)
                            {
                                __builder3.OpenComponent<PropertyColumn<DriverInfoModel, string>>(166);
                                __builder3.AddAttribute(167, "Property", (Expression<Func<DriverInfoModel, string>>)(c => c.ApiId));
                                __builder3.AddAttribute(168, "Title", "ID");
                                __builder3.AddAttribute(169, "ChildContent", (RenderFragment)((__builder4) => {
                                    // The cell writes straight into the row model as the user
                                    // types. stopEdit then reads the edited row back from items by
                                    // its Id.
                                    if (editDriverId == context.Id && editMode == EditMode.ApiId)
                                    {
                                        __builder4.OpenComponent<Input<string>>(170);
                                        __builder4.AddAttribute(171, "Type", "text");
                                        __builder4.AddAttribute(172, "Style", "width:50px;");
                                        __builder4.AddAttribute(173, "OnBlur", EventCallback.Factory.Create<FocusEventArgs>(this, stopEdit));
                                        __builder4.AddAttribute(174, "OnPressEnter", EventCallback.Factory.Create<KeyboardEventArgs>(this, stopEdit));
                                        __builder4.AddAttribute(175, "AutoFocus", true);
                                        __builder4.AddAttribute(176, "Value", context.ApiId);
                                        __builder4.AddAttribute(177, "ValueChanged", EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => context.ApiId = __value, context.ApiId)));
                                        __builder4.AddAttribute(178, "ValueExpression", (Expression<Func<string>>)(() => context.ApiId));
                                        __builder4.CloseComponent();
                                    }
                                    else
                                    {
                                        __builder4.OpenElement(179, "div");
                                        __builder4.AddAttribute(180, "class", "editable-cell-value-wrap");
                                        __builder4.AddAttribute(181, "style", "padding-right:24px");
                                        __builder4.AddAttribute(182, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => {startEdit(context.Id, EditMode.ApiId);}));
                                        __builder4.AddAttribute(183, "b-dtgbk1zmgo");
                                        __builder4.AddContent(184, string.IsNullOrEmpty(context.ApiId) ? "---" : context.ApiId);
                                        __builder4.CloseElement();
                                    }
                                }));
                                __builder3.CloseComponent();
                            }
                            if (!userData.ForEats)
                            {
                                __builder3.OpenComponent<PropertyColumn<DriverInfoModel, string>>(185);
                                __builder3.AddAttribute(186, "Property", (Expression<Func<DriverInfoModel, string>>)(c => c.CarNumber));
                                __builder3.AddAttribute(187, "Title", "Номер машины");
                                __builder3.CloseComponent();
                                __builder3.AddMarkupContent(188, "\r\n                                    ");
                                __builder3.OpenComponent<PropertyColumn<DriverInfoModel, string>>(189);
                                __builder3.AddAttribute(190, "Property", (Expression<Func<DriverInfoModel, string>>)(c => c.CarModel));
                                __builder3.AddAttribute(191, "Title", "Модель машины");
                                __builder3.CloseComponent();
                            }
                            __builder3.OpenComponent<PropertyColumn<DriverInfoModel, int>>(192);
                            __builder3.AddAttribute(193, "Property", (Expression<Func<DriverInfoModel, int>>)(c => c.FinePercent));
                            __builder3.AddAttribute(194, "Title", "Штраф");
                            __builder3.AddAttribute(195, "ChildContent", (RenderFragment)((__builder4) => {
                                // Same inline pattern as the ID column. Validation to the 0 to 100
                                // range happens only in stopEdit.
                                if (editDriverId == context.Id && editMode == EditMode.Fine)
                                {
                                    __builder4.OpenComponent<Input<int>>(196);
                                    __builder4.AddAttribute(197, "Type", "text");
                                    __builder4.AddAttribute(198, "Style", "width:50px;");
                                    __builder4.AddAttribute(199, "OnBlur", EventCallback.Factory.Create<FocusEventArgs>(this, stopEdit));
                                    __builder4.AddAttribute(200, "OnPressEnter", EventCallback.Factory.Create<KeyboardEventArgs>(this, stopEdit));
                                    __builder4.AddAttribute(201, "AutoFocus", true);
                                    __builder4.AddAttribute(202, "Value", context.FinePercent);
                                    __builder4.AddAttribute(203, "ValueChanged", EventCallback.Factory.Create<int>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => context.FinePercent = __value, context.FinePercent)));
                                    __builder4.AddAttribute(204, "ValueExpression", (Expression<Func<int>>)(() => context.FinePercent));
                                    __builder4.CloseComponent();
                                }
                                else
                                {
                                    __builder4.OpenElement(205, "div");
                                    __builder4.AddAttribute(206, "class", "editable-cell-value-wrap");
                                    __builder4.AddAttribute(207, "style", "padding-right:24px");
                                    __builder4.AddAttribute(208, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => {startEdit(context.Id, EditMode.Fine);}));
                                    __builder4.AddAttribute(209, "b-dtgbk1zmgo");
                                    __builder4.AddContent(210, context.FinePercent);
                                    __builder4.AddMarkupContent(211, " %\r\n                                        ");
                                    __builder4.CloseElement();
                                }
                            }));
                            __builder3.CloseComponent();
                            __builder3.AddMarkupContent(212, "\r\n                                ");
                            __builder3.OpenComponent<PropertyColumn<DriverInfoModel, decimal>>(213);
                            __builder3.AddAttribute(214, "Property", (Expression<Func<DriverInfoModel, decimal>>)(c => c.Balance));
                            __builder3.AddAttribute(215, "Title", "Баланс");
                            // Balance is shown as a whole number with group separators. For
                            // example 1234567.8 is shown as 1,234,568, with the separator taken
                            // from the current culture.
                            __builder3.AddAttribute(216, "Format", "#,##0");
                            __builder3.CloseComponent();
                            // The lock column appears only when the user's settings grant lock
                            // access.
                            if (userData.Setting.IsLockUserAccess)
                            {
                                __builder3.OpenComponent<PropertyColumn<DriverInfoModel, bool>>(217);
                                __builder3.AddAttribute(218, "Property", (Expression<Func<DriverInfoModel, bool>>)(c => c.IsChargeLocked));
                                __builder3.AddAttribute(219, "Title", "Снять деньги");
                                __builder3.AddAttribute(220, "ChildContent", (RenderFragment)((__builder4) => {
                                    __builder4.OpenElement(221, "div");
                                    __builder4.AddAttribute(222, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => {return lockUnlockClicked(context);}));
                                    __builder4.AddAttribute(223, "b-dtgbk1zmgo");
                                    if (context.IsChargeLocked)
                                    {
                                        __builder4.OpenComponent<IconLock>(224);
                                        __builder4.CloseComponent();
                                    }
                                    else
                                    {
                                        __builder4.OpenComponent<IconUnLock>(225);
                                        __builder4.CloseComponent();
                                    }
                                    __builder4.CloseElement();
                                }));
                                __builder3.CloseComponent();
                            }
                            // This column is bound to Balance only to fill the column's property.
                            // Its cell shows just a link.
                            __builder3.OpenComponent<PropertyColumn<DriverInfoModel, decimal>>(226);
                            __builder3.AddAttribute(227, "Property", (Expression<Func<DriverInfoModel, decimal>>)(c => c.Balance));
                            __builder3.AddAttribute(228, "Title", "Yandex");
                            __builder3.AddAttribute(229, "ChildContent", (RenderFragment)((__builder4) => {
                                // The portal link uses the fleet-side DriverId and the park id of
                                // the current user, not the local Id.
                                string url = $"https://fleet.yandex.ru/drivers/{context.DriverId}/details?park_id={userData.ParkId}";
                                __builder4.OpenElement(230, "a");
                                __builder4.AddAttribute(231, "href", url);
                                __builder4.AddAttribute(232, "target", "_blank");
                                __builder4.AddAttribute(233, "b-dtgbk1zmgo");
                                __builder4.AddMarkupContent(234, "Инфо");
                                __builder4.CloseElement();
                            }));
                            __builder3.CloseComponent();
                        }
                        ));
                        // Uses a custom pagination that keeps the table's class and handler and
                        // adds its own style class.
                        __builder2.AddAttribute(235, "PaginationTemplate", (RenderFragment<(int pageSize, int current, int total, string className, EventCallback<PaginationEventArgs> onChange)>)((context) => (__builder3) => {
                            __builder3.OpenComponent<Pagination>(236);
                            __builder3.AddAttribute(237, "Class", context.className + " my-custom-pagination");
                            __builder3.AddAttribute(238, "Total", context.total);
                            __builder3.AddAttribute(239, "PageSize", context.pageSize);
                            __builder3.AddAttribute(240, "Current", context.current);
                            __builder3.AddAttribute(241, "OnChange", EventCallback.Factory.Create<PaginationEventArgs>(this, context.onChange));
                            __builder3.CloseComponent();
                        }
                        ));
                        __builder2.CloseComponent();
                        __builder2.CloseElement();
                    }
                    else if (activeTab == DriversTabs.InActive)
                    {
                        // The reference is kept so date changes can be pushed to the inactive list
                        // directly.
                        __builder2.OpenComponent<InActiveDriversListPage>(242);
                        __builder2.AddAttribute(243, "ActiveUntil", activeUntil);
                        __builder2.AddComponentReferenceCapture(244, (__value) => {
                            inActiveDriversListPage = (InActiveDriversListPage)__value;
                        }
                        );
                        __builder2.CloseComponent();
                    }
                    else
                    {
                        __builder2.OpenComponent<NoBotDriversListPage>(245);
                        __builder2.CloseComponent();
                    }
                    __builder2.CloseElement();
                }
            }
            ));
            __builder.CloseComponent();
        }

        /// <summary>
        /// The framework does not await an async void override. Everything after the cookie read
        /// can run after the first render has already used the current field values.
        /// </summary>
        protected override async void OnInitialized()
        {
            _loading = true;

            var login = await cookies.GetLoginInfo();

            /////IF PARAMS IS NULL 
            if (string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(login.UserName))
            {
                navigaton.NavigateTo("/parks", false, false);
            }
            else if (!string.IsNullOrEmpty(Name))
            {
                Utils.StaticDatas.StaticDatas.SetPark(Name ?? "");
            }

            ChangeStates();


            // Page size starts at 10. The inactive-tab date starts 30 days before now.
            _pageSize = 10;
            activeUntil = DateTime.Now.AddDays(-30);
            base.OnInitialized();
        }

        /// <summary>
        /// Loads one page of bot-connected drivers for the current skip, size, search text and
        /// filters, together with the fleet-wide driver count. A missing Data block yields an empty
        /// list, a total of 0 and zero employment counts.
        /// </summary>
        protected override async void LoadData()
        {
            _loading = true;
            try
            {
                // Renders once before the awaits so the table shows its loading state during the
                // requests.
                StateHasChanged();
                // allDriversCount comes from the fleet API. _total is the filtered count from the
                // driver API, so the header reads "filtered of all".
                allDriversCount = (await fleetApi.DriverCount()).Data;

                var result = await driverApi.Drivers(_pageSkip, _pageSize, searchTextValue, true, withEmployment, withCommitent);

               
                // The employment counts shown next to the filters come from this same response, so
                // they follow the current search and filters.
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
        private void ActiveteTab(object tab)
        {
            // Values that are not a DriversTabs leave the tab unchanged but still trigger a
            // render.
            if (tab is DriversTabs dtab)
            {
                if (activeTab != dtab)
                {

                    activeTab = dtab;
                }
            }

            StateHasChanged();
        }

        DateTime activeUntil;
        /// <summary>
        /// Stores the chosen date, which also flows to the inactive list as its ActiveUntil
        /// parameter. The child is called directly as well when it is on screen. The reference is
        /// null until the inactive tab has been rendered.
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

        private string FormatPercent(int value) => $"{value}%";
        private string ParsePercent(string value) => value.Replace("%", "");

        /// <summary>
        /// Flips the charge lock locally before the request, so the icon changes at once. Every
        /// loaded row with the same DriverId gets the same value, then the new state is sent by
        /// DriverId. A refused change flips those rows back.
        /// </summary>
        async Task lockUnlockClicked(DriverInfoModel model)
        {
            model.IsChargeLocked = !model.IsChargeLocked;

            // Rows are matched by DriverId, not by the local Id, so all rows for one driver show
            // the same lock state.
            this.items.Where(w => w.DriverId == model.DriverId).ToList().ForEach(f =>
            {
               
                f.IsChargeLocked = model.IsChargeLocked;
            });


            DriverLockRequest data = new DriverLockRequest() { DriverId = model.DriverId, IsChargeLocked = model.IsChargeLocked };
            var result = await driverApi.Lock(data);

            if (result.IsSuccess)
            {
                Notice.Success("Изменение успешно сохранено");
            }
            else
            {
                this.items.Where(w => w.DriverId == model.DriverId).ToList().ForEach(f => f.IsChargeLocked = !data.IsChargeLocked);
                Notice.Error(new Exception(result.Message));
            }

            StateHasChanged();

        }

        /// <summary>
        /// Opens one cell for editing. Only one cell can be edited at a time, since the id and mode
        /// are single fields.
        /// </summary>
        private void startEdit(int id, EditMode editMode)
        {
            editDriverId = id;
            this.editMode = editMode;
        }
        /// <summary>
        /// Finishes an inline edit on blur or Enter. A fine of 0 to 100 inclusive is sent by
        /// DriverId. An unchanged fine sends nothing. An out-of-range fine, say 150 against a saved
        /// 20, goes back to 20 without a request. The ApiId is sent by the local Id on every
        /// finish, even when unchanged.
        /// </summary>
        private async Task stopEdit()
        {
            var editedData = items.FirstOrDefault(x => x.Id == editDriverId);
            if (editedData != null)
            {
                if (editMode == EditMode.Fine)
                {

                    // OldFinePercent holds the last value the server accepted, so a matching value
                    // needs no request.
                    if (editedData.FinePercent == editedData.OldFinePercent)
                    {
                        editDriverId = 0;
                        return;
                    }

                    if (editedData.FinePercent >= 0 && editedData.FinePercent <= 100)
                    {
                        DriverFineRequest data = new DriverFineRequest() { DriverId = editedData.DriverId, FinePercent = editedData.FinePercent };
                        var result = await driverApi.Fine(data);

                        if (result.IsSuccess)
                        {
                            // OldFinePercent moves only on success. After a failure the typed
                            // value stays in the cell and differs from OldFinePercent, so the next
                            // blur sends it again.
                            editedData.OldFinePercent = editedData.FinePercent;
                            Notice.Success("Изменение успешно сохранено");
                        }
                        else
                        {
                            Notice.Error(new Exception(result.Message));
                        }
                    }
                    else
                    {
                        // An out-of-range value never reaches the server. The cell shows the last
                        // accepted fine again.
                        editedData.FinePercent = editedData.OldFinePercent;
                    }
                }

                else if (editMode == EditMode.ApiId)
                {
                    // A null ApiId becomes empty, and surrounding whitespace and any CR or LF are
                    // removed before sending. For example " AB12\r\n" is sent as "AB12".
                    editedData.ApiId = (editedData.ApiId ?? "").Trim().Replace("\n", "").Replace("\r", "");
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
        /// None is the default, so no cell is in edit mode before the first click.
        /// </summary>
        private enum EditMode
        {
            None, Fine, ApiId
        };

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
        /// The commitent filter is a plain on/off toggle, independent of the employment filter.
        /// Both are sent to the server on the next load.
        /// </summary>
        private void withSelfCommitment()
        {
            withCommitent = !withCommitent;
            ClearAndLoadData();
        }
        /// <summary>
        /// Null means no employment filter, true means only self-employed and false means only not
        /// self-employed.
        /// </summary>
        bool? withEmployment = null;
        bool withCommitent = false;

        int allDriversCount = 0;
    }
}
