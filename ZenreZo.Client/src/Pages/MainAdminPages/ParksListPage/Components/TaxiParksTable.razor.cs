/*
 * Shows a paged AntDesign table of taxi parks for the main admin and runs the per-row admin
 * actions on it. OnInitializedAsync, the pager callbacks and the public ResetAll,
 * TabStatusChanged, TabParkTypeChanged and SearchTaxiPark all reload through GetParks. GetParks
 * writes skip, take and query into the shared request object, which keeps its Status and OnlyTaxi
 * filters between calls, then replaces Data and reports the counts to the parent through
 * SendCounts. Row actions delete or toggle a park in place, open the child dialogs through
 * captured component references, or log into an active park and navigate to its drivers page.
 */
using AntDesign;
using AntDesign.TableModels;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using ZenreZo.Client.Utils.MainAdmin;
using OneOf;
using System.Diagnostics;
using System.Linq.Expressions;
using ZenreZo.Client.Components.NewFolder;
using ZenreZo.Client.Components.Tab;
using ZenreZo.Client.Pages.BasePage;
using ZenreZo.Client.Resources.Words;
using ZenreZo.Client.Services;

using ZenreZo.Client.Utils;
using ZenreZo.Client.Utils.StaticDatas;
using ZenreZo.Library.Helpers;
using ZenreZo.Library.Models.ApiModels.MainAdmin.Base;
using ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks;
using ZenreZo.Client.Services.MainAdminServices.ApiServices;
using Microsoft.AspNetCore.Components;
using ZenreZo.Library.Models.ApiModels.MainAdmin.AuthModels;
using ZenreZo.Client.Services.MainAdminServices;
using ZenreZo.Client.Pages.MainAdminPages.ParksListPage.Components;

namespace ZenreZo.Client.Pages.MainAdminPages.ParksListPage.Components
{
    public class TaxiParksTable : BaseRazorComponent
    {
        #region variables

        /// <summary>
        /// The last successful list response. GetParks replaces it whole, while Delete and
        /// ChangeState edit its TaxiParks list and Counts in place so the table changes without a
        /// reload.
        /// </summary>
        private GetTaxiParkModel Data = new GetTaxiParkModel();
        /// <summary>
        /// The page index is 1-based and _pageSkip turns it into a row offset: page 3 with a page
        /// size of 10 gives (3 - 1) * 10 = 20 rows to skip.
        /// </summary>
        private int _pageIndex = 1;
        private int _pageSize = 10;
        private int _pageSkip => (_pageIndex - 1) * _pageSize;
        /// <summary>
        /// Id of the row whose enable/disable confirm is open. Guid.Empty means no confirm is open,
        /// and because Visible compares against it, at most one row's confirm shows at a time.
        /// </summary>
        private Guid _disableTaxipark;
        /// <summary>
        /// A single spinner flag shared by every row's switch, so all switches show loading while
        /// any ChangeState call runs.
        /// </summary>
        private bool _disableEnableLoading = false;
        /// <summary>
        /// These three dialogs start as placeholder instances. The reference captures in
        /// BuildRenderTree replace them with the rendered components, so their methods only reach
        /// the visible dialogs after the first render.
        /// </summary>
        private _TaxiParkBalanceHistory balanceHistory = new _TaxiParkBalanceHistory();
        private _TelegramSendMessage telegramSendMessage = new _TelegramSendMessage();
        private _TaxiParkDriverTransactions taxiParkDriverTransactions = new _TaxiParkDriverTransactions();

        /// <summary>
        /// One request object is reused for every load. Tab handlers set its Status and OnlyTaxi
        /// filters, and GetParks only overwrites skip, take and query, so the filters carry over
        /// into paging and searching.
        /// </summary>
        private GetTaxiParksRequest request = new GetTaxiParksRequest();
        private DateTime _lastClickTime = DateTime.MinValue;
        private bool _loading = false;
        /// <summary>
        /// _taxiParkToBeDeleted and _deleting together pick the one delete icon that spins: the one
        /// whose row id matches while a delete is running.
        /// </summary>
        private Guid _taxiParkToBeDeleted;
        private bool _deleting = false;
        /// <summary>
        /// Bound to the Visible attribute of every row's delete confirm. Delete sets it to false
        /// after a successful delete.
        /// </summary>
        private bool _deleteCofirmVisiblity;
        private RowData<GetTaxiParkItem> _lastClickedRow;

        /// <summary>
        /// The current search text, reused by PageChanged and both tab handlers so that changing
        /// page or tab keeps the search.
        /// </summary>
        private string searchText = "";
        #endregion



        #region Parameters
        /// <summary>
        /// Raised with the row item when its settings menu item is clicked, so the parent can open
        /// its edit view.
        /// </summary>
        [Parameter] public EventCallback<GetTaxiParkItem> TriggerUpdate { get; set; }
        /// <summary>
        /// Receives the park counts after every load and after a local delete, so the parent's tab
        /// counters stay in step with the table.
        /// </summary>
        [Parameter] public EventCallback<ParkCounts> SendCounts { get; set; }

        #endregion

        #region Injects
        [Inject] private LocalStorageService localStorage { get; set; }
        [Inject] private NavigationManager navManager { get; set; }
        [Inject] private CookieService cookieService { get; set; }
        [Inject] private IMessageService message { get; set; }
        [Inject] private TaxiParkService taxiParkService { get; set; }

        #endregion


        /// <summary>
        /// Builds the table, its columns, the custom pager and the three dialog components directly
        /// with RenderTreeBuilder. Sequence numbers are fixed per call site so the diff can match
        /// frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "between-space-table");
            builder.OpenComponent<Table<GetTaxiParkItem>>(2);
            // Data or its TaxiParks can be null before the first successful load, and then the
            // table gets a null source.
            builder.AddAttribute(3, "DataSource", (IEnumerable<GetTaxiParkItem>)Data?.TaxiParks);
            builder.AddAttribute(4, "Loading", _loading);
            builder.AddAttribute(5, "Responsive", true);
            // _total comes from Data.Count in GetParks and goes down by one on each successful
            // local delete, so the pager shrinks without a reload.
            builder.AddAttribute(6, "Total", _total);
            builder.AddAttribute(7, "PageIndex", _pageIndex);
            builder.AddAttribute(8, "PageSize", _pageSize);
            builder.AddAttribute(9, "ScrollY", "55vh");
            builder.AddAttribute(11, "Size", TableSize.Small);
            // Both page-size and page-index changes go to PageChanged, which reads both values
            // from the event arguments.
            builder.AddAttribute(12, "OnPageSizeChange", EventCallback.Factory.Create<PaginationEventArgs>(this, PageChanged));
            builder.AddAttribute(13, "OnPageIndexChange", EventCallback.Factory.Create<PaginationEventArgs>(this, PageChanged));
            // Inactive parks get the back-red row class, which is how disabled parks stand out in
            // the list.
            builder.AddAttribute(14, "RowClassName", new Func<RowData<GetTaxiParkItem>, string>(x => !x.Data.IsActive ? "back-red" : ""));
            // The column set is built per row context, so the balance columns below can differ
            // between an ordinary row and one whose balance fetch failed.
            builder.AddAttribute(15, "ChildContent", new RenderFragment<GetTaxiParkItem>(context => columns =>
            {
                columns.OpenComponent<PropertyColumn<GetTaxiParkItem, string>>(16);
                columns.AddAttribute(17, "Property", (Expression<Func<GetTaxiParkItem, string>>)(c => c.Name));
                columns.AddAttribute(18, "Title", "Название таксопарка");
                columns.AddAttribute(19, "ChildContent", new RenderFragment(cell =>
                {
                    cell.OpenElement(20, "span");
                    // Active park names are blue. Every name gets the pointer cursor and the click
                    // handler, but OnRowClick does nothing for inactive parks.
                    cell.AddAttribute(21, "style", (context.IsActive ? "color:#1890ff;" : "") + " cursor:pointer;");
                    cell.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => OnRowClick(context)));
                    cell.AddContent(23, context.Name);
                    cell.CloseElement();
                }));
                columns.CloseComponent();

                // When the balance fetch for this row failed, both the balance and overdraft cells
                // show the same error tag instead of numbers.
                if (context.isBalanceFetchError)
                {
                    // The fragment closes over the row context. If Error is null, both the tooltip
                    // title and the tag text are null.
                    RenderFragment balanceError = cell =>
                    {
                        cell.OpenComponent<Tooltip>(24);
                        cell.AddAttribute(25, "Placement", Placement.Bottom);
                        cell.AddAttribute(26, "Title", context?.Error?.errorMessage);
                        cell.AddAttribute(27, "Class", "max-width-limit");
                        cell.AddAttribute(28, "ChildContent", new RenderFragment(tooltip =>
                        {
                            tooltip.OpenComponent<Tag>(29);
                            tooltip.AddAttribute(30, "Color", "volcano");
                            tooltip.AddAttribute(31, "ChildContent", new RenderFragment(tag => tag.AddContent(32, context?.Error?.errorMessage)));
                            tooltip.CloseComponent();
                        }));
                        cell.CloseComponent();
                    };

                    columns.OpenComponent<PropertyColumn<GetTaxiParkItem, decimal?>>(33);
                    columns.AddAttribute(34, "Title", "Баланс");
                    columns.AddAttribute(35, "Property", (Expression<Func<GetTaxiParkItem, decimal?>>)(c => c.Balance));
                    columns.AddAttribute(36, "ChildContent", balanceError);
                    columns.CloseComponent();

                    columns.OpenComponent<PropertyColumn<GetTaxiParkItem, decimal?>>(37);
                    columns.AddAttribute(38, "Title", "Overdraft");
                    columns.AddAttribute(39, "Property", (Expression<Func<GetTaxiParkItem, decimal?>>)(c => c.OverDraft));
                    columns.AddAttribute(40, "ChildContent", balanceError);
                    columns.CloseComponent();
                }
                else
                {
                    columns.OpenComponent<PropertyColumn<GetTaxiParkItem, decimal?>>(41);
                    columns.AddAttribute(42, "Property", (Expression<Func<GetTaxiParkItem, decimal?>>)(c => c.Balance));
                    columns.AddAttribute(43, "Title", "Баланс");
                    columns.AddAttribute(44, "ChildContent", new RenderFragment(cell =>
                    {
                        cell.OpenElement(45, "span");
                        // BalanceColor goes straight into the inline style, and BalanceToDisplay
                        // is the text shown. The raw Balance is only the column's bound property.
                        cell.AddAttribute(46, "style", "color:" + context.BalanceColor);
                        cell.AddContent(47, context.BalanceToDisplay);
                        cell.CloseElement();
                    }));
                    columns.CloseComponent();

                    columns.OpenComponent<PropertyColumn<GetTaxiParkItem, decimal?>>(48);
                    columns.AddAttribute(49, "Property", (Expression<Func<GetTaxiParkItem, decimal?>>)(c => c.OverDraft));
                    columns.AddAttribute(50, "Title", "Overdraft");
                    columns.AddAttribute(51, "ChildContent", new RenderFragment(cell => cell.AddContent(52, context.OverDraftToDisplay)));
                    columns.CloseComponent();
                }

                columns.OpenComponent<PropertyColumn<GetTaxiParkItem, string>>(53);
                columns.AddAttribute(54, "Property", (Expression<Func<GetTaxiParkItem, string>>)(c => c.Sender_account));
                columns.AddAttribute(55, "Title", "Счет отправителя");
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<GetTaxiParkItem, decimal?>>(56);
                columns.AddAttribute(57, "Property", (Expression<Func<GetTaxiParkItem, decimal?>>)(c => c.Debt));
                columns.AddAttribute(58, "Title", "Долг");
                columns.AddAttribute(59, "ChildContent", new RenderFragment(cell =>
                {
                    cell.OpenElement(60, "span");
                    // Debt above zero is shown red, otherwise black. A null Debt compares as not
                    // greater than zero, so it is black.
                    cell.AddAttribute(61, "style", "color:" + (context.Debt > 0 ? "red" : "black"));
                    // The amount and its update date in brackets are written only when
                    // DebtToDisplay is not exactly the string "0". Otherwise the cell is an empty
                    // span.
                    if (context.DebtToDisplay != "0")
                    {
                        cell.AddContent(62, context.DebtToDisplay);
                        cell.AddContent(63, " ");
                        cell.OpenElement(64, "span");
                        cell.AddAttribute(65, "style", "font-size:14px;");
                        cell.AddContent(66, "(");
                        cell.AddContent(67, context.LastDebtUpdateDateToDisplay);
                        cell.AddContent(68, ")");
                        cell.CloseElement();
                    }
                    cell.CloseElement();
                }));
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<GetTaxiParkItem, decimal?>>(69);
                columns.AddAttribute(70, "Property", (Expression<Func<GetTaxiParkItem, decimal?>>)(c => c.Debt));
                // This column and the next three display fields other than the Debt property they
                // are bound to. Their cells come entirely from ChildContent.
                columns.AddAttribute(71, "Title", "Строка подключения");
                columns.AddAttribute(72, "ChildContent", new RenderFragment(cell =>
                {
                    cell.OpenElement(73, "span");
                    cell.AddContent(74, context.ConnectionString);
                    cell.CloseElement();
                }));
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<GetTaxiParkItem, decimal?>>(75);
                columns.AddAttribute(76, "Property", (Expression<Func<GetTaxiParkItem, decimal?>>)(c => c.Debt));
                columns.AddAttribute(77, "Title", "Дата добавления");
                columns.AddAttribute(78, "ChildContent", new RenderFragment(cell =>
                {
                    cell.OpenElement(79, "span");
                    // The added date is formatted with the current culture's abbreviated month
                    // name, as day-month, year, then 24-hour time.
                    cell.AddContent(80, context.AddedDate.ToString("dd-MMM yyyy HH:mm"));
                    cell.CloseElement();
                }));
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<GetTaxiParkItem, decimal?>>(81);
                columns.AddAttribute(82, "Property", (Expression<Func<GetTaxiParkItem, decimal?>>)(c => c.Debt));
                columns.AddAttribute(83, "Title", "Подписан");
                columns.AddAttribute(84, "ChildContent", new RenderFragment(cell =>
                {
                    // The signed/unsigned tag appears only for self-employed commitent parks. For
                    // other parks the cell stays empty, and TermsAccepted picks green or red.
                    if (context.IsCommitentSelfEmp)
                    {
                        cell.OpenComponent<MyTag>(85);
                        cell.AddAttribute(86, "BackgroundColor", context.TermsAccepted ? "green" : "red");
                        cell.AddAttribute(87, "Label", context.TermsAccepted ? "Подписан" : "Не подписан");
                        cell.CloseComponent();
                    }
                }));
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<GetTaxiParkItem, decimal?>>(88);
                columns.AddAttribute(89, "Property", (Expression<Func<GetTaxiParkItem, decimal?>>)(c => c.Debt));
                columns.AddAttribute(90, "Title", "Действие");
                columns.AddAttribute(91, "ChildContent", new RenderFragment(cell =>
                {
                    // Each row gets an actions dropdown. Its menu items are added conditionally
                    // below, so the item count varies by user role and park status.
                    cell.OpenComponent<DropdownButton>(92);
                    cell.AddAttribute(93, "Class", "btn-add");
                    cell.AddAttribute(94, "OverlayClassName", "card-shadow");
                    cell.AddAttribute(95, "ButtonsClass", (OneOf<string, (string, string)>)"btn-add");
                    cell.AddAttribute(96, "ChildContent", new RenderFragment(button => button.AddContent(97, "Действия")));
                    cell.AddAttribute(98, "Overlay", new RenderFragment(overlay =>
                    {
                        overlay.OpenComponent<Menu>(99);
                        overlay.AddAttribute(100, "Mode", MenuMode.Inline);
                        overlay.AddAttribute(101, "ChildContent", new RenderFragment(menu =>
                        {
                            // The delete item is rendered only when isSuperAdmin is true.
                            if (isSuperAdmin)
                            {
                                menu.OpenComponent<MenuItem>(102);
                                menu.AddAttribute(103, "ChildContent", new RenderFragment(item =>
                                {
                                    item.OpenComponent<Popconfirm>(104);
                                    item.AddAttribute(105, "Placement", Placement.Bottom);
                                    item.AddAttribute(106, "Title", "Вы уверены, что хотите удалить этот таксопарк?");
                                    // Visibility comes from the single shared
                                    // _deleteCofirmVisiblity flag. Confirming calls Delete with
                                    // this row's id.
                                    item.AddAttribute(107, "Visible", _deleteCofirmVisiblity);
                                    item.AddAttribute(108, "OnConfirm", EventCallback.Factory.Create<MouseEventArgs>(this, () => Delete(context.Id)));
                                    item.AddAttribute(109, "ChildContent", new RenderFragment(confirm =>
                                    {
                                        confirm.OpenComponent<Icon>(110);
                                        confirm.AddAttribute(111, "Height", "30");
                                        confirm.AddAttribute(112, "Width", "30");
                                        confirm.AddAttribute(113, "Style", "color:red; cursor:pointer");
                                        confirm.AddAttribute(114, "Type", "delete");
                                        // Only the icon of the row being deleted spins, because
                                        // both the running flag and the matching id are required.
                                        confirm.AddAttribute(115, "Spin", _deleting && context.Id == _taxiParkToBeDeleted);
                                        confirm.AddAttribute(116, "TwotoneColor", "red");
                                        confirm.AddAttribute(117, "Theme", "outline");
                                        confirm.CloseComponent();
                                        confirm.OpenElement(119, "span");
                                        confirm.AddAttribute(120, "style", "padding-left:6px;");
                                        confirm.AddContent(121, "Удалить");
                                        confirm.CloseElement();
                                    }));
                                    item.CloseComponent();
                                }));
                                menu.CloseComponent();
                            }

                            // The enable/disable item is hidden for parks whose Status is All. The
                            // confirm's wording follows Status, while the switch position follows
                            // IsActive.
                            if (context.Status != TaxiParkStatus.All)
                            {
                                menu.OpenComponent<MenuItem>(122);
                                menu.AddAttribute(123, "ChildContent", new RenderFragment(item =>
                                {
                                    item.OpenComponent<Popconfirm>(124);
                                    item.AddAttribute(125, "Placement", Placement.Bottom);
                                    item.AddAttribute(126, "Title", context.Status == TaxiParkStatus.Active ? "Вы хотите отключить?" : "Вы хотите включить?");
                                    // The confirm opens only for the row whose switch click stored
                                    // its id. Cancel resets the id to Guid.Empty, and ChangeState
                                    // does the same when it starts.
                                    item.AddAttribute(127, "Visible", _disableTaxipark == context.Id);
                                    item.AddAttribute(128, "OnCancel", EventCallback.Factory.Create<MouseEventArgs>(this, e => _disableTaxipark = Guid.Empty));
                                    item.AddAttribute(129, "OnConfirm", EventCallback.Factory.Create<MouseEventArgs>(this, () => ChangeState(context.Id, context.IsActive)));
                                    item.AddAttribute(130, "ChildContent", new RenderFragment(confirm =>
                                    {
                                        confirm.OpenComponent<AntDesign.Switch>(131);
                                        // With Control set, clicking the switch does not flip it
                                        // by itself. The click only records this row's id to open
                                        // the confirm, and the state actually changes through
                                        // ChangeState.
                                        confirm.AddAttribute(132, "Control", true);
                                        confirm.AddAttribute(133, "Loading", _disableEnableLoading);
                                        confirm.AddAttribute(134, "OnClick", EventCallback.Factory.Create(this, new Action<object>(e => _disableTaxipark = context.Id)));
                                        confirm.AddAttribute(135, "Style", "background-color:" + (context.IsActive ? "black" : "grey") + ";");
                                        confirm.AddAttribute(136, "Checked", context.IsActive);
                                        // If the switch raises CheckedChanged, the new value is
                                        // written straight into the row item without calling the
                                        // server.
                                        confirm.AddAttribute(137, "CheckedChanged", EventCallback.Factory.Create<bool>(this, new Action<bool>(value => context.IsActive = value)));
                                        confirm.CloseComponent();
                                        confirm.OpenElement(138, "span");
                                        confirm.AddAttribute(139, "style", "padding-left:6px;");
                                        // The label names the action the switch would take: "turn
                                        // off" when the park is active, "turn on" otherwise.
                                        confirm.AddContent(140, getOnOff(context.IsActive));
                                        confirm.CloseElement();
                                    }));
                                    item.CloseComponent();
                                }));
                                menu.CloseComponent();
                            }

                            menu.OpenComponent<MenuItem>(141);
                            // Settings hands the row item to the parent through TriggerUpdate.
                            // This component does no editing itself.
                            menu.AddAttribute(142, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Update(context)));
                            menu.AddAttribute(143, "ChildContent", new RenderFragment(item =>
                            {
                                item.OpenComponent<Icon>(144);
                                item.AddAttribute(145, "Type", "setting");
                                item.AddAttribute(146, "Height", "30");
                                item.AddAttribute(147, "Width", "30");
                                item.AddAttribute(148, "Style", "cursor:pointer");
                                item.AddAttribute(149, "Theme", "outline");
                                item.CloseComponent();
                                item.OpenElement(150, "span");
                                item.AddAttribute(151, "style", "padding-left:6px;");
                                item.AddContent(152, "Настройки");
                                item.CloseElement();
                            }));
                            menu.CloseComponent();

                            menu.OpenComponent<MenuItem>(153);
                            // Opens the balance history dialog for this park through the captured
                            // reference.
                            menu.AddAttribute(154, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, e => GetBalanceHistory(context)));
                            menu.AddAttribute(155, "ChildContent", new RenderFragment(item =>
                            {
                                item.OpenComponent<Icon>(156);
                                item.AddAttribute(157, "Height", "30");
                                item.AddAttribute(158, "Width", "30");
                                item.AddAttribute(159, "Style", "cursor:pointer");
                                item.AddAttribute(160, "Type", "transaction");
                                item.AddAttribute(161, "Theme", "outline");
                                item.CloseComponent();
                                item.OpenElement(162, "span");
                                item.AddAttribute(163, "style", "padding-left:6px;");
                                item.AddContent(164, "История баланса");
                                item.CloseElement();
                            }));
                            menu.CloseComponent();

                            menu.OpenComponent<MenuItem>(165);
                            // Opens the driver transactions dialog, searched for this park,
                            // through the captured reference.
                            menu.AddAttribute(166, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, e => GetTransactionDrivers(context)));
                            menu.AddAttribute(167, "ChildContent", new RenderFragment(item =>
                            {
                                item.OpenComponent<Icon>(168);
                                item.AddAttribute(169, "Type", "money-collect");
                                item.AddAttribute(170, "Theme", "outline");
                                item.AddAttribute(171, "Height", "30");
                                item.AddAttribute(172, "Width", "30");
                                item.AddAttribute(173, "Style", "cursor:pointer;");
                                item.CloseComponent();
                                item.OpenElement(174, "span");
                                item.AddAttribute(175, "style", "padding-left:6px;");
                                item.AddContent(176, Strings.Profits);
                                item.CloseElement();
                            }));
                            menu.CloseComponent();

                            menu.OpenComponent<MenuItem>(177);
                            // Opens the message dialog for this single park.
                            menu.AddAttribute(178, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, e => SendMessage(context)));
                            menu.AddAttribute(179, "ChildContent", new RenderFragment(item =>
                            {
                                item.OpenComponent<Icon>(180);
                                item.AddAttribute(181, "Type", "send");
                                item.AddAttribute(182, "Theme", "outline");
                                item.AddAttribute(183, "Height", "30");
                                item.AddAttribute(184, "Width", "30");
                                item.AddAttribute(185, "Style", "cursor:pointer;");
                                item.CloseComponent();
                                item.OpenElement(186, "span");
                                item.AddAttribute(187, "style", "padding-left:6px;");
                                item.AddContent(188, "Рассылка");
                                item.CloseElement();
                            }));
                            menu.CloseComponent();

                            menu.OpenComponent<MenuItem>(189);
                            menu.AddAttribute(190, "ChildContent", new RenderFragment(item =>
                            {
                                item.OpenElement(191, "a");
                                // The link target is built by the ParkSiteUrl extension on
                                // NavigationManager from the park's Domain, and it opens in a new
                                // tab.
                                item.AddAttribute(192, "href", navManager.ParkSiteUrl(context.Domain));
                                item.AddAttribute(193, "style", "display:flex; align-items:center;");
                                item.AddAttribute(194, "target", "_blank");
                                item.OpenComponent<Icon>(195);
                                item.AddAttribute(196, "Type", "global");
                                item.AddAttribute(197, "Theme", "outline");
                                item.AddAttribute(198, "Height", "30");
                                item.AddAttribute(199, "Width", "30");
                                item.AddAttribute(200, "Style", "cursor:pointer;");
                                item.CloseComponent();
                                item.OpenElement(201, "span");
                                item.AddAttribute(202, "style", "padding-left:6px;");
                                item.AddContent(203, "Просмотр сайта");
                                item.CloseElement();
                                item.CloseElement();
                            }));
                            menu.CloseComponent();
                        }));
                        overlay.CloseComponent();
                    }));
                    cell.CloseComponent();
                }));
                columns.CloseComponent();
            }));
            // Replaces the table's default pager. The tuple's items are used as page size, current
            // page, total, extra CSS class and change callback, and the callback is the table's
            // own, so page changes still reach PageChanged.
            builder.AddAttribute(204, "PaginationTemplate", new RenderFragment<(int, int, int, string, EventCallback<PaginationEventArgs>)>(context => pager =>
            {
                pager.OpenComponent<Pagination>(205);
                pager.AddAttribute(206, "Class", context.Item4 + " my-custom-pagination");
                pager.AddAttribute(207, "Total", context.Item3);
                pager.AddAttribute(208, "PageSize", context.Item1);
                pager.AddAttribute(209, "Current", context.Item2);
                pager.AddAttribute(210, "OnChange", EventCallback.Factory.Create<PaginationEventArgs>(this, context.Item5));
                pager.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // The dialogs are rendered once, after the table. Each reference capture stores the
            // live component in its field, and the menu handlers above call methods on those
            // fields.
            builder.OpenComponent<_TaxiParkBalanceHistory>(211);
            builder.AddComponentReferenceCapture(212, value => balanceHistory = (_TaxiParkBalanceHistory)value);
            builder.CloseComponent();
            builder.OpenComponent<_TelegramSendMessage>(213);
            builder.AddComponentReferenceCapture(214, value => telegramSendMessage = (_TelegramSendMessage)value);
            builder.CloseComponent();
            builder.OpenComponent<_TaxiParkDriverTransactions>(215);
            builder.AddComponentReferenceCapture(216, value => taxiParkDriverTransactions = (_TaxiParkDriverTransactions)value);
            builder.CloseComponent();
        }


        /// <summary>
        /// Returns the action label for the switch: the "turn off" text for true and the "turn on"
        /// text for false.
        /// </summary>
        private string getOnOff(bool on)
        {
            if (on)
                return "Отключать";
            return "Включать";
        }


        /// <summary>
        /// The first load asks for skip 0 and take 10, which match the initial _pageIndex and
        /// _pageSize.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {


            // Loading is set before the first await, so the first render already shows the table
            // spinner.
            _loading = true;
            await GetParks(0, 10);
        }
        /// <summary>
        /// Row total bound to the table's Total and therefore to the pager.
        /// </summary>
        private int _total;
        /// <summary>
        /// Reloads the requested page with the current search text. Status and type filters come
        /// from the shared request object.
        /// </summary>
        private async Task PageChanged(PaginationEventArgs args)
        {
            _pageIndex = args.Page;
            _pageSize = args.PageSize;
            await GetParks(_pageSkip, _pageSize,searchText);
            // GetParks already re-renders in its finally block, so this is a second render after
            // the load.
            StateHasChanged();
        }
        /// <summary>
        /// Deletes one park on the server, then updates the table and the counts locally instead of
        /// reloading.
        /// </summary>
        private async Task Delete(Guid Id)
        {
            try
            {
                // The id and flag are set before the await so the matching delete icon spins while
                // the request runs.
                _taxiParkToBeDeleted = Id;
                _deleting = true;
                var res = await taxiParkService.DeleteTaxiPark(Id);
                if (res.Success)
                {
                    _deleteCofirmVisiblity = false;
                    // On success the row is removed from the loaded list instead of reloading the
                    // page; the pager total and the tab counts lose the park too.
                    var itemToRemove = Data?.TaxiParks?.FirstOrDefault(f => f.Id == Id);
                    if (itemToRemove != null)
                    {
                        Data?.TaxiParks?.Remove(itemToRemove);
                        _total--;
                        // Total always drops by one. Active drops only if the removed park was
                        // active, and Taxi only if its Type was Taxi, so the parent's tab counts
                        // match what was removed.
                        Data.Counts.Total--;
                        if (itemToRemove.IsActive)
                            Data.Counts.Active--;
                        if (itemToRemove.Type == TaxiParkType.Taxi)
                            Data.Counts.Taxi--;
                        // The adjusted counts go to the parent before the re-render, just as after
                        // a full load.
                        await SendCounts.InvokeAsync(Data.Counts);
                        this.StateHasChanged();
                    }

                    // Toasts are started with Task.Run and not awaited, so Delete goes on to its
                    // finally block without waiting for the message.
                    _ = Task.Run(async () => await message.Success("Успешно удалено"));

                }
                else
                {
                    _ = Task.Run(async () => await message.Error(res.Error.Message));
                }
            }
            catch (Exception ex)
            {
                // Unexpected failures show the shared generic error text, and the exception goes
                // to Sentry.
                _ = Task.Run(async () => await message.Error(ErrorModelGenerator.errorMessage));
                SentryLogger.Error(ex, "");
            }
            finally
            {
                // The flag is cleared on success and on failure. The re-render that stops the spin
                // comes from the EventCallback, which re-renders the component once the handler
                // finishes.
                _deleting = false;
            }
        }
        /// <summary>
        /// async void, so callers cannot await it. Any exception from the dialog's GetBalance is
        /// caught here and shown through ErrorModelGenerator.
        /// </summary>
        async void GetBalanceHistory(GetTaxiParkItem taxiParkModel)
        {
            try
            {
                await balanceHistory.GetBalance(taxiParkModel);
            }
            catch (Exception ex)
            {
                ErrorModelGenerator.GenerateError(mainLayout, ex);
            }
        }


        /// <summary>
        /// The parent callback is started and not awaited, so failures in the parent's handler are
        /// not observed here.
        /// </summary>
        void Update(GetTaxiParkItem taxiParkModel)
        {
            TriggerUpdate.InvokeAsync(taxiParkModel);
        }
        void SendMessage(GetTaxiParkItem taxi)
        {
            try
            {
                // The dialog is made visible in single-park mode first, and then the park is
                // passed to it. Exceptions from either call are only logged to Sentry.
                telegramSendMessage.ModelVisiblity(visibility: true, isForAll: false);
                telegramSendMessage.PassData(taxi);

            }

            
            catch (Exception ex)
            {
                SentryLogger.Error(ex, "TaxiParksTable.SendMessage");
            }
        }



        /// <summary>
        /// async void like GetBalanceHistory. Search errors are caught and shown through
        /// ErrorModelGenerator.
        /// </summary>
        async void GetTransactionDrivers(GetTaxiParkItem taxi)
        {
            try
            {
                await taxiParkDriverTransactions.Search(taxi);

            }
            catch (Exception ex)
            {
                ErrorModelGenerator.GenerateError(mainLayout, ex);
            }
        }





        /// <summary>
        /// Loads one page into Data. Skip, take and query go into the shared request, and the
        /// filters already set on it are sent unchanged.
        /// </summary>
        private async Task GetParks(int skip = 0, int take = 10,string query= "")
        {
            try
            {
                _loading = true;
                #region GetRequest
                request.skip = skip;
                request.take = take;
                request.query = query;
                #endregion

                var data = await taxiParkService.GetParkList(request);
                // On an unsuccessful response the error is shown and the old Data and _total stay.
                // The early return still runs the finally block, which clears the spinner.
                if (!data.Success)
                {
                    ErrorModelGenerator.GenerateError(mainLayout, new Exception(data.Error.Message)); return;
                }
                Data = data.Data;
                // Data.Count, not the length of the returned page, becomes the pager total.
                _total = Data.Count;
                // The parent gets the counts after every successful load, so tab counters follow
                // the current filter and search.
                await SendCounts.InvokeAsync(Data.Counts);

            }
            catch (Exception ex)
            {
                ErrorModelGenerator.GenerateError(mainLayout, ex);
            }
            finally
            {
                // Runs on success, failure and exception alike, so the spinner never stays on
                // after a load attempt.
                _loading = false;
                StateHasChanged();
            }

        }




        /// <summary>
        /// Flips one park between enabled and disabled on the server, then mirrors the change in
        /// the loaded row.
        /// </summary>
        private async Task ChangeState(Guid Id, bool isActive)
        {
            try
            {
                // Clearing _disableTaxipark closes the open confirm while the switch spinner runs.
                _disableEnableLoading = true;
                _disableTaxipark = Guid.Empty;
                // isActive carries the row's current IsActive, so the request and the local row
                // both get its negation. An active park (true) is sent false and is shown off
                // after success.
                var res = await taxiParkService.ChangeStatus(new DisableEnableTaxiPark(Id, !isActive));
                if (res.Success)
                {
                    _ = Task.Run(async () => { await message.Success("Успешно"); });
                    // The local row is updated only if it is still in the loaded list. Otherwise
                    // only the server state changes.
                    if (Data?.TaxiParks != null && Data.TaxiParks.FirstOrDefault(w => w.Id == Id) != null)
                        Data.TaxiParks.FirstOrDefault(w => w.Id == Id).IsActive = !isActive;
                }
                else
                {
                    _ = Task.Run(async () => { await message.Error(res.Error.Message); });
                }
            }
            catch (Exception ex)
            {
                // Here the exception's own message is shown, unlike Delete, which shows the
                // generic text.
                _ = Task.Run(async () => { await message.Error(ex.Message); });
                SentryLogger.Error(ex, "");
            }
            finally
            {
                // No explicit re-render is needed: the EventCallback that invoked ChangeState
                // re-renders the component when it completes.
                _disableEnableLoading = false;
            }


        }

        /// <summary>
        /// Clicking an active park's name logs the admin into that park: it fetches the park's
        /// token by domain, stores it, refreshes user data, records the park name and opens its
        /// drivers page. Clicks on inactive parks only trigger the finally re-render.
        /// </summary>
        private async void OnRowClick(GetTaxiParkItem taxiPark)
        {
            try
            {
                if (taxiPark.IsActive)
                {
                    _loading = true;
                    LoginResponse parkLogin = new LoginResponse();
                    try
                    {

                        // A null Domain is sent as an empty string. If the token request throws,
                        // the error is shown and the method returns before anything is stored or
                        // navigated, though the finally block still runs.
                        parkLogin = await this.taxiParkService.GetToken(taxiPark.Domain ?? "");
                    }
                    catch (Exception ex)
                    {
                        ErrorModelGenerator.GenerateError(mainLayout, ex);
                        return;
                    }


                    // The token is stored before UpdateUserData and before navigation. The expiry
                    // date is stored only after NavigateTo has been called.
                    await localStorage.SetToken(parkLogin.token);
                    await UpdateUserData();
                    StaticDatas.SetPark(taxiPark.Name ?? "");
                    // The park name is URL-escaped into the route, so a name with a space such as
                    // "City Taxi" becomes "City%20Taxi".
                    navManager.NavigateTo("/drivers/" + Uri.EscapeDataString(taxiPark.Name ?? ""), false, false);
                    _lastClickedRow = null;
                    await localStorage.SetTokenExpireDate(parkLogin.expiryDate);

                }

            }
            catch (Exception ex)
            {
                // Failures after the token fetch (storage, user data or navigation) are reported
                // through Notice instead of the layout error display.
                Notice.Error(ex, "");
            }
            finally
            {
                _loading = false;
                StateHasChanged();
            }
        }


        public async Task ResetAll()
        {
            // Filters and the query are cleared and loading restarts on page 1 with the current
            // page size.
            _pageIndex = 1;
            request.Status = null;
            request.OnlyTaxi = null;
            request.query = "";
            searchText = "";
            await GetParks(0, _pageSize);
            StateHasChanged();
        }
        /// <summary>
        /// Status All clears the status filter and any other value is sent as is. The search text
        /// and the park type filter stay, and loading restarts from page 1.
        /// </summary>
        public async Task TabStatusChanged(TaxiParkStatus status)
        {
            if(status == TaxiParkStatus.All)
            {
                request.Status = null;
            }
            else
            {
                request.Status = status;
            }
            _pageIndex = 1;
            await GetParks(0, _pageSize, searchText);
        }
        /// <summary>
        /// Maps the park type tab onto OnlyTaxi: All clears the filter, Taxi sends true and any
        /// other type sends false. The search and status filter stay, and loading restarts from
        /// page 1.
        /// </summary>
        public async Task TabParkTypeChanged(ParkTypes parkType)
        {
             if(parkType == ParkTypes.All)
            {
                request.OnlyTaxi = null;
            }
            else if (parkType==ParkTypes.Taxi)
            {
                request.OnlyTaxi =true;
            }
            else {  request.OnlyTaxi = false; }
            _pageIndex = 1;
            await GetParks(0, _pageSize, searchText);
        }











        /// <summary>
        /// A null search is stored as an empty string. The stored text is reused later by paging
        /// and tab changes, and the search restarts from page 1 with the current page size.
        /// </summary>
        public async Task SearchTaxiPark(string searchText)
        {
            _pageIndex = 1;
            this.searchText = searchText ?? ""; 
            await GetParks(0, _pageSize, this.searchText);
        }

    }
}
