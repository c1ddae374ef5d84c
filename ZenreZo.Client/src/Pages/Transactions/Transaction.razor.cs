/*
 * Renders a transactions page that filters transactions by type, date range and search text, shows
 * four summary cards and a server-paged table, and can export the date range to an Excel file. The
 * markup is built by hand in BuildRenderTree and its helper methods. The desktop and mobile
 * layouts are both emitted and bind the same fields, so a filter set in either one is what
 * LoadData reads. LoadData turns the selected type into a type and status filter, asks the
 * transaction API for one page, and applies only the newest answer through the inherited loads
 * counter. The deposit balance is fetched once on init, and parts of the page appear only for
 * users holding the viewDepositBalance or transactionExport roles.
 */
using System.Linq.Expressions;
using AntDesign;
using AntDesign.TableModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ZenreZo.Client.Components;
using ZenreZo.Client.Pages.BasePage;
using ZenreZo.Client.Services.AppApi.TransactionApi;
using ZenreZo.Client.Services.TalnorenApi;
using ZenreZo.Client.Utils;
using ZenreZo.Library.Enums;
using ZenreZo.Library.Models.ApiModels.SelectModels;
using ZenreZo.Library.Models.ApiModels.Transactions;
using ZenreZo.Client.Resources.Words;

namespace ZenreZo.Client.Pages.Transactions
{
    [Authorize(Roles = "transactions")]
    [Route("/transactions")]
    public class TransactionPage : BaseRazorComponent
    {
        /// <summary>
        /// transactionApi serves both the paged list and the Excel download, talnorenApi is used
        /// only for the partner balance on init, and downloadFile hands the exported bytes to the
        /// browser.
        /// </summary>
        [Inject] private TransactionApiService transactionApi { get; set; }
        [Inject] private TalnorenApiService talnorenApi { get; set; }
        [Inject] private DownloadFile downloadFile { get; set; }

        /// <summary>
        /// Options for both type selects. Id holds the TransactionType as its integer string, which
        /// LoadData compares against. "-1" is the catch-all entry: it matches no branch there, so
        /// it loads every type with Succese or Canceled status.
        /// </summary>
        List<IdNameModel> types = new List<IdNameModel>
            {
                new IdNameModel("-1", "Все"),
                new IdNameModel(((int)TransactionType.Payment).ToString(), "Списание"),
                new IdNameModel(((int)TransactionType.ManualPayment).ToString(), "Ручное написание"),
                new IdNameModel(((int)TransactionType.Charge).ToString(), "Пополнение"),
                new IdNameModel(((int)TransactionType.ReturedCharge).ToString(), "Возврат средст"),
                new IdNameModel(((int)TransactionType.ByYandexCanceled).ToString(), "Отмененные"),
                new IdNameModel(((int)TransactionType.DepositCharge).ToString(), "Пополнение депозита")
            };

        /// <summary>
        /// Holds the last accepted list answer. The summary cards and the table read from it on
        /// every render, so it starts as an empty result rather than null.
        /// </summary>
        TransactionListResult transactionListResult = new TransactionListResult();

        /// <summary>
        /// Defaults to today through tomorrow at midnight. Either entry may be null, and LoadData
        /// and ExportExcel then substitute these same two defaults.
        /// </summary>
        DateTime?[] dateRange = new DateTime?[] { DateTime.Today, DateTime.Today.AddDays(1) };

        /// <summary>
        /// Bound two-way to both type selects. If it ever holds null or a value outside types, no
        /// branch in LoadData matches and it behaves like "-1".
        /// </summary>
        private string selectedTransactionType = "-1";


        /// <summary>
        /// Partner deposit balance, shown only to users with viewDepositBalance. It stays 0 when
        /// the balance request returns no data.
        /// </summary>
        long partnerBalance;

        /// <summary>
        /// Wraps the whole page in RoleDirector, handing it the role and BuildPage as a fragment
        /// instead of rendering the markup directly.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RoleDirector>(0);
            builder.AddAttribute(1, "Role", RoleEnums.Transactions);
            builder.AddAttribute(2, "Page", (RenderFragment)BuildPage);
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds, in order: the desktop filter bar, the mobile filter block, four summary cards,
        /// the paged table and a style block for canceled rows. Each helper takes one sequence
        /// number and opens a region for its own content. This lets the same helper run twice, such
        /// as the buttons at 14 and 20 or the balance at 25 and 37, without their inner sequence
        /// numbers clashing.
        /// </summary>
        private void BuildPage(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "o-card p-1");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "pc-visible");
            builder.AddAttribute(4, "style", "width:100%;");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "filter");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "sub-filter");
            builder.AddMarkupContent(9, "<div style=\"color:black; margin-right:16px;\">Тип транзакции </div>");
            AddTypeSelect(builder, 10, "margin-right:10px; min-width:300px; max-width:300px;");
            AddDateRangePicker(builder, 11);
            // The action buttons appear twice in the desktop block: one copy sits in a hide-1000
            // wrapper and the other in a show-1000 wrapper below. Both copies are bound to the
            // same handlers.
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "hide-1000");
            AddActionButtons(builder, 14, "margin-left:16px;");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "d-flex justify-content-end align-items-center");
            builder.AddAttribute(17, "style", "gap:10px");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "show-1000");
            AddActionButtons(builder, 20, "margin-left:16px;");
            builder.CloseElement();
            if (isHasRole("viewDepositBalance"))
            {
                builder.OpenElement(21, "div");
                builder.AddAttribute(22, "class", "d-flex align-items-center");
                builder.AddAttribute(23, "style", "color:black; margin-left:32px;");
                builder.AddContent(24, "Депозит: ");
                AddBalance(builder, 25);
                builder.AddContent(26, " сум");
                builder.CloseElement();
            }
            // Search text lives in the inherited searchTextValue and OnSearch. The mobile panel
            // uses the same pair, so both search boxes share one search state.
            builder.OpenComponent<SearchControl>(27);
            builder.AddAttribute(28, "Value", searchTextValue);
            builder.AddAttribute(29, "OnSearch", (Action<string>)OnSearch);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "mobile-visible flex-column");
            builder.AddAttribute(32, "style", "gap:6px;");
            // The mobile deposit block needs the same "viewDepositBalance" role as the desktop one.
            if (isHasRole("viewDepositBalance"))
            {
                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "d-flex align-items-center justify-content-end");
                builder.AddAttribute(35, "style", "color:black; align-items:center;");
                builder.AddContent(36, "Депозит: ");
                AddBalance(builder, 37);
                builder.AddContent(38, " сум");
                builder.CloseElement();
            }
            // Accordion collapse whose single panel holds the mobile search box, type select, date
            // range and buttons.
            builder.OpenComponent<Collapse>(39);
            builder.AddAttribute(40, "Accordion", true);
            builder.AddAttribute(41, "Style", "width:100%; border-radius:10px; background-color:white;");
            builder.AddAttribute(42, "ChildContent", (RenderFragment)BuildMobileFilter);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Cards show the payment and charge totals from the last accepted result. Until the
            // first load completes, they show the values of an empty TransactionListResult.
            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "style", "overflow:auto; display:flex; flex-direction:row; gap:10px;");
            AddCardInfo(builder, 45, "Yandex", transactionListResult.YandexPayments, transactionListResult.YandexCharges, "сум");
            AddCardInfo(builder, 46, "Количество", transactionListResult.PaymentCount, transactionListResult.ChargeCount, "шт");
            AddCardInfo(builder, 47, "Talnoren", transactionListResult.TalnorenPayments, transactionListResult.TalnorenCharges, "сум");
            AddCardInfo(builder, 48, "Комиссия", transactionListResult.CommitionPayments, transactionListResult.CommitionCharges, "сум");
            builder.CloseElement();

            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "class", "o-card");
            builder.AddAttribute(51, "style", "padding-top:16px");
            builder.OpenElement(52, "div");
            builder.AddAttribute(53, "class", "between-space-table");
            // With RemoteDataSource the table does not page the items itself. It shows
            // transactionListResult.Items as given and takes Total from the server count. Page
            // index and page size changes both go to PageIndexChanged.
            builder.OpenComponent<Table<TransactionListItem>>(54);
            builder.AddAttribute(55, "DataSource", transactionListResult.Items);
            builder.AddAttribute(56, "RemoteDataSource", true);
            builder.AddAttribute(57, "Size", TableSize.Small);
            builder.AddAttribute(58, "PageSize", _pageSize);
            builder.AddAttribute(58, "PageIndex", _pageIndex);
            builder.AddAttribute(59, "Total", _total);
            builder.AddAttribute(60, "OnPageIndexChange", EventCallback.Factory.Create<PaginationEventArgs>(this, PageIndexChanged));
            builder.AddAttribute(61, "OnPageSizeChange", EventCallback.Factory.Create<PaginationEventArgs>(this, PageIndexChanged));
            // Canceled items get the "danger" class, which the style block at the end of BuildPage
            // colors.
            builder.AddAttribute(62, "RowClassName", (Func<RowData<TransactionListItem>, string>)(x => x.Data.IsCanceled ? "danger" : ""));
            builder.AddAttribute(63, "ChildContent", (RenderFragment<TransactionListItem>)BuildColumns);
            builder.AddAttribute(64, "PaginationTemplate", (RenderFragment<(int, int, int, string, EventCallback<PaginationEventArgs>)>)BuildPagination);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Colors danger rows and their cells light red, and darker on hover. The !important
            // rules let these colors take precedence over the table's own row and hover
            // backgrounds.
            builder.AddMarkupContent(65, "<style>\r\n            .danger, .danger > td {\r\n                background-color: #ffccc7 !important;\r\n            }\r\n\r\n                .danger:hover, .danger:hover > td {\r\n                    background-color: #ffa39e !important;\r\n                }\r\n        </style>");
        }

        /// <summary>
        /// Mobile version of the filter: a single panel with key "1" holding search, type select,
        /// date range and action buttons. The buttons get no extra style here.
        /// </summary>
        private void BuildMobileFilter(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Panel>(0);
            builder.AddAttribute(1, "Key", "1");
            builder.AddAttribute(2, "Header", "Фильтровать и искать");
            builder.AddAttribute(3, "Style", "border-radius:10px; overflow:hidden; flex-direction:column; display:flex;");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(panel =>
            {
                panel.OpenComponent<SearchControl>(5);
                panel.AddAttribute(6, "WrapperStyle", "padding-bottom:10px;");
                panel.AddAttribute(7, "Value", searchTextValue);
                panel.AddAttribute(8, "OnSearch", (Action<string>)OnSearch);
                panel.CloseComponent();
                panel.OpenElement(9, "div");
                panel.AddAttribute(10, "class", "align-items-center flex-column d-flex");
                panel.AddAttribute(11, "style", "gap:10px;");
                panel.OpenElement(12, "div");
                panel.AddAttribute(13, "style", "display:flex; flex-direction:column; gap:6px; align-items:start; justify-content:start; width:100%;");
                panel.AddMarkupContent(14, "<div style=\"color:black; margin-right:16px;\">Тип транзакции </div>");
                AddTypeSelect(panel, 15, "margin-right:10px; width:100%;");
                panel.CloseElement();
                AddDateRangePicker(panel, 16);
                panel.OpenElement(17, "div");
                panel.AddAttribute(18, "style", "display:flex; justify-content:space-around; gap:6px;");
                AddActionButtons(panel, 19, null);
                panel.CloseElement();
                panel.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits a select bound two-way to selectedTransactionType, using Id as the value and Name
        /// as the label from types. ValueExpression is supplied alongside Value and ValueChanged.
        /// Picking a type only updates the field and does not reload, so a new type takes effect on
        /// the next LoadData.
        /// </summary>
        private void AddTypeSelect(RenderTreeBuilder builder, int sequence, string style)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<Select<string, IdNameModel>>(0);
            builder.AddAttribute(1, "DataSource", types);
            builder.AddAttribute(2, "Style", style);
            builder.AddAttribute(3, "Placeholder", Strings.Select_User);
            builder.AddAttribute(4, "LabelName", "Name");
            builder.AddAttribute(5, "ValueName", "Id");
            builder.AddAttribute(6, "AllowClear", true);
            builder.AddAttribute(7, "Value", selectedTransactionType);
            builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { selectedTransactionType = value; }));
            builder.AddAttribute(9, "ValueExpression", (Expression<Func<string>>)(() => selectedTransactionType));
            builder.AddAttribute(10, "SuffixIcon", (RenderFragment)(icon => icon.AddMarkupContent(0, "<img src=\"Imgs/select-icon.svg\">")));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Range picker bound to dateRange. As with the select, picking dates only updates the
        /// field, and data is fetched again only when LoadData next runs. Clearing is turned off,
        /// so both ends normally stay set.
        /// </summary>
        private void AddDateRangePicker(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RangePicker<DateTime?[]>>(0);
            builder.AddAttribute(1, "DefaultValue", new DateTime?[] { DateTime.Today, DateTime.Today.AddDays(1) });
            builder.AddAttribute(2, "AllowClear", false);
            builder.AddAttribute(3, "Value", dateRange);
            builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<DateTime?[]>(this, value => { dateRange = value; }));
            builder.AddAttribute(5, "ValueExpression", (Expression<Func<DateTime?[]>>)(() => dateRange));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The refresh button is always emitted and runs the inherited ClearAndLoadData. The Excel
        /// button appears only with the transactionExport role. A null buttonStyle leaves Style
        /// unset on both buttons, which the mobile panel relies on.
        /// </summary>
        private void AddActionButtons(RenderTreeBuilder builder, int sequence, string buttonStyle)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<Button>(0);
            builder.AddAttribute(1, "class", "btn-add");
            if (buttonStyle != null)
            {
                builder.AddAttribute(2, "Style", buttonStyle);
            }
            builder.AddAttribute(3, "Icon", "reload");
            builder.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => ClearAndLoadData()));
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, Strings.Refresh)));
            builder.CloseComponent();
            if (isHasRole("transactionExport"))
            {
                builder.OpenComponent<Button>(6);
                builder.AddAttribute(7, "class", "btn-add");
                if (buttonStyle != null)
                {
                    builder.AddAttribute(8, "Style", buttonStyle);
                }
                builder.AddAttribute(9, "Icon", "file-excel");
                builder.AddAttribute(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => ExportExcel()));
                builder.AddAttribute(11, "ChildContent", (RenderFragment)(content => content.AddContent(0, Strings.ExportExcel)));
                builder.CloseComponent();
            }
            builder.CloseRegion();
        }

        /// <summary>
        /// Shows partnerBalance grouped by thousands, green when zero or positive and red when
        /// negative. For example, -2500 renders as "-2,500" in red under an English culture.
        /// </summary>
        private void AddBalance(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "style", "margin:0 5px 0 16px;font-weight: 700;font-size: 18px;color: " + (partnerBalance >= 0 ? "#4CDA52" : "#FF6363"));
            builder.AddContent(2, partnerBalance.ToString("#,##0"));
            builder.CloseElement();
            builder.CloseRegion();
        }

        private static void AddCardInfo(RenderTreeBuilder builder, int sequence, string title, decimal payment, decimal charge, string amountAdditional)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TransactionCardInfo>(0);
            builder.AddAttribute(1, "Title", title);
            builder.AddAttribute(2, "Payment", payment);
            builder.AddAttribute(3, "Charge", charge);
            builder.AddAttribute(4, "AmountAdditional", amountAdditional);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The table calls this once per row with that row's item and gets back the fragment for
        /// every column. The cell lambdas capture context, so each row renders its own values.
        /// </summary>
        private RenderFragment BuildColumns(TransactionListItem context) => builder =>
        {
            AddColumn(builder, 0, c => c.Number, "№");
            AddColumn(builder, 1, c => c.Date, "Дата");
            // The name links to an external driver details page built from the row's DriverId and
            // the user's ParkId. If userData is null, the concatenation leaves the park_id value
            // empty.
            AddColumn(builder, 2, c => c.Name, Strings.User, link =>
            {
                string href = "https://fleet.yandex.ru/drivers/" + context.DriverId + "/details?park_id=" + userData?.ParkId;
                link.OpenElement(0, "a");
                link.AddAttribute(1, "href", href);
                link.AddAttribute(2, "target", "_blank");
                link.AddContent(3, context.Name);
                link.CloseElement();
            });
            AddColumn(builder, 3, c => c.CarNumber, "Номер машины");
            // Both amount columns format their value with thousands grouping, and AmountCell
            // decides the color and sign.
            AddColumn(builder, 4, c => c.Type, "Сумма", AmountCell(context, context.YandexAmount.ToString("#,##0")));
            AddColumn(builder, 5, c => c.Type, "Сумма(Talnoren)", AmountCell(context, context.TalnorenAmount.ToString("#,##0")));
            AddColumn(builder, 6, c => c.Commission, "Комиссия", cell =>
            {
                cell.OpenElement(0, "div");
                cell.AddAttribute(1, "class", "align-items-center d-flex");
                // Commissions marked up get a blue up caret, and all others get a red down caret.
                // The number is formatted the same way in both branches.
                if (context.IsCommissionUp)
                {
                    cell.OpenComponent<Icon>(2);
                    cell.AddAttribute(3, "Type", "caret-up");
                    cell.AddAttribute(4, "Theme", "outline");
                    cell.AddAttribute(5, "Style", "margin-right: 5px; color: blue");
                    cell.CloseComponent();
                    cell.AddContent(6, context.Commission.ToString("#,##0"));
                }
                else
                {
                    cell.OpenComponent<Icon>(7);
                    cell.AddAttribute(8, "Type", "caret-down");
                    cell.AddAttribute(9, "Theme", "outline");
                    cell.AddAttribute(10, "Style", "margin-right: 5px; color:red");
                    cell.CloseComponent();
                    cell.AddContent(11, context.Commission.ToString("#,##0"));
                }
                cell.CloseElement();
            });
            AddColumn(builder, 7, c => c.InvoiceId, "Чек", cell =>
            {
                // An empty or null InvoiceId shows "---". Otherwise the cell is a link to
                // InvoiceUrl.
                if (string.IsNullOrEmpty(context.InvoiceId))
                {
                    cell.AddMarkupContent(0, "<div>---</div>");
                    return;
                }
                cell.OpenElement(1, "a");
                cell.AddAttribute(2, "href", context.InvoiceUrl);
                cell.AddContent(3, "Чек");
                cell.CloseElement();
            });
        };

        /// <summary>
        /// Adds one PropertyColumn in its own region. A null cell lets the column render the
        /// property value itself; otherwise the fragment replaces the cell content.
        /// </summary>
        private static void AddColumn<TProp>(RenderTreeBuilder builder, int sequence, Expression<Func<TransactionListItem, TProp>> property, string title, RenderFragment cell = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<PropertyColumn<TransactionListItem, TProp>>(0);
            builder.AddAttribute(1, "Property", property);
            builder.AddAttribute(2, "Title", title);
            if (cell != null)
            {
                builder.AddAttribute(3, "ChildContent", cell);
            }
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Charge and DepositCharge are shown green as given, and every other type is shown red
        /// with a leading minus. Example: a Payment of 15000, preformatted as "15,000", renders
        /// "-15,000" in red, while a Charge of the same amount renders "15,000" in green.
        /// </summary>
        private static RenderFragment AmountCell(TransactionListItem item, string amount) => cell =>
        {
            if (item.Type == TransactionType.Charge || item.Type == TransactionType.DepositCharge)
            {
                cell.OpenElement(0, "div");
                cell.AddAttribute(1, "style", "color:#26D29F");
                cell.AddContent(2, amount);
                cell.CloseElement();
                return;
            }
            cell.OpenElement(3, "div");
            cell.AddAttribute(4, "style", "color:red");
            cell.AddContent(5, "-");
            cell.AddContent(6, amount);
            cell.CloseElement();
        };

        /// <summary>
        /// The table supplies a tuple. As used here, Item1 is the page size, Item2 the current
        /// page, Item3 the total and Item4 a class name extended with my-custom-pagination. Item5
        /// is the change callback, passed straight to the Pagination OnChange.
        /// </summary>
        private RenderFragment BuildPagination((int, int, int, string, EventCallback<PaginationEventArgs>) context) => builder =>
        {
            builder.OpenComponent<Pagination>(0);
            builder.AddAttribute(1, "Class", context.Item4 + " my-custom-pagination");
            builder.AddAttribute(2, "Total", context.Item3);
            builder.AddAttribute(3, "PageSize", context.Item1);
            builder.AddAttribute(4, "Current", context.Item2);
            builder.AddAttribute(5, "OnChange", EventCallback.Factory.Create<PaginationEventArgs>(this, context.Item5));
            builder.CloseComponent();
        };

        /// <summary>
        /// Fetches the partner balance once. A null response or missing Data leaves the balance at
        /// 0 instead of throwing.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            var response = await talnorenApi.PartnerBalance();

            partnerBalance = response?.Data?.Balance ?? 0;

            base.OnInitialized();
        }


        /// <summary>
        /// Sets the loading flag and re-renders before the request, so the loading state shows
        /// while waiting. It then builds a request from the date range, search text, current page
        /// window and the filter derived from selectedTransactionType.
        /// </summary>
        protected override async void LoadData()
        {
            _loading = true;
            StateHasChanged();
            // Null ends fall back to today and tomorrow, the same defaults as dateRange.
            var dtFrom = dateRange[0] ?? DateTime.Today;
            var dtTo = dateRange[1] ?? DateTime.Today.AddDays(1);

            // Default filter for "-1" or any unmatched value: no type restriction, and both
            // Succese and Canceled statuses.
            TransactionType? transactionType = null;
            var statusList = new List<TransactionStatus>
        {
            TransactionStatus.Succese,
            TransactionStatus.Canceled
        };

            // Payment, ManualPayment, Charge and DepositCharge restrict the type and limit the
            // status to Succese. ByYandexCanceled and ReturedCharge set only the status, Canceled
            // or ReturnCharge, and leave Type null. Example: "-1" sends Type null with two
            // statuses, while the Charge option sends Type Charge with Succese only.
            if (selectedTransactionType == ((int)TransactionType.Payment).ToString())
            {
                transactionType = TransactionType.Payment;
                statusList = new List<TransactionStatus>
            {
                TransactionStatus.Succese
            };

            }
            else if (selectedTransactionType == ((int)TransactionType.ManualPayment).ToString())
            {
                transactionType = TransactionType.ManualPayment;
                statusList = new List<TransactionStatus>
            {
                TransactionStatus.Succese
            };
            }
            else if (selectedTransactionType == ((int)TransactionType.Charge).ToString())
            {
                transactionType = TransactionType.Charge;
                statusList = new List<TransactionStatus>
            {
                TransactionStatus.Succese
            };
            }
            else if (selectedTransactionType == ((int)TransactionType.ByYandexCanceled).ToString())
            {
                statusList = new List<TransactionStatus>
            {
                TransactionStatus.Canceled
            };
            }
            else if (selectedTransactionType == ((int)TransactionType.DepositCharge).ToString())
            {
                transactionType = TransactionType.DepositCharge;
                statusList = new List<TransactionStatus>
            {
                TransactionStatus.Succese
            };
            }
            else if (selectedTransactionType == ((int)TransactionType.ReturedCharge).ToString())
            {
                statusList = new List<TransactionStatus>
            {
                TransactionStatus.ReturnCharge
            };
            }
            // Skip and Take come from the inherited paging fields, so the server returns only the
            // current page window.
            TransactionListApiRequest request = new TransactionListApiRequest()
            {
                DtFrom = dtFrom,
                DtTo = dtTo,
                Search = searchTextValue,
                Skip = _pageSkip,
                Take = _pageSize,
                Statuses = statusList,
                Type = transactionType
            };
            // The number is taken before the await, so calls that overlap in time get distinct
            // values. A call that returns early leaves _loading set, and the newest call clears it
            // when it finishes.
            var load = ++loads;
            var response = await transactionApi.List(request);
            // A late answer to an earlier load (the start's, of today) does not replace the last one's.
            if (load != loads)
                return;
            // A missing Data falls back to an empty result, so the cards and table still render.
            // _total feeds the table's pagination.
            transactionListResult = response.Data ?? new TransactionListResult();
            _total = transactionListResult.Total;
            _loading = false;
            StateHasChanged();
        }


        /// <summary>
        /// Exports by date range only; the type, search text and page are not sent. The server's
        /// file name is used when present; otherwise a local name is built from "transactions_" and
        /// the current time as yyyyMMdd_HHmmss. The bytes then go to downloadFile with the xlsx
        /// MIME type.
        /// </summary>
        private async void ExportExcel()
        {

            var dtFrom = dateRange[0] ?? DateTime.Today;
            var dtTo = dateRange[1] ?? DateTime.Today.AddDays(1);

            var response = await transactionApi.Download(dtFrom, dtTo);
            var fileName = "transactions_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".xlsx";
            if (!string.IsNullOrEmpty(response.fileName))
            {
                fileName = response.fileName;
            }
            await downloadFile.Start("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", response.buffer, fileName);
        }

    }
}
