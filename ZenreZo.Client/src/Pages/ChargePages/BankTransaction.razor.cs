/*
 * Renders a page, gated by a role, that lists bank transfer records in pages and lets the user
 * send a payment for a chosen record. The render tree is built by hand: a paged table of records,
 * a send modal and a details modal, with the two modals always in the tree and shown or hidden by
 * two flags. LoadData fills the records and the partner's bank details. Choosing a record in
 * sendTransaction sets amount, and amount's setter rebuilds the three-row split table that the
 * send modal shows. HandleOk checks the input against the deposit balance, calls Send, then
 * rereads the balance and reloads the list. Opening the details modal loads fleet transactions for
 * the record's date range into a second table.
 */
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using AntDesign;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using OneOf;
using ZenreZo.Client.Components.Icons;
using ZenreZo.Client.Pages.BasePage;
using ZenreZo.Client.Services.AppApi.DriverApi;
using ZenreZo.Client.Services.AppApi.PartnerApi;
using ZenreZo.Client.Services.FleetApi;
using ZenreZo.Client.Services.TalnorenApi;
using ZenreZo.Library.Enums;
using ZenreZo.Library.Helpers;
using ZenreZo.Library.Models.ApiModels.BaseModel;
using ZenreZo.Library.Models.ApiModels.Fleets;
using ZenreZo.Library.Models.ApiModels.TalnorenPartners;
using ZenreZo.Library.Models.ApiModels.Partners;
using ZenreZo.Library.Models.ApiModels.Transactions;

namespace ZenreZo.Client.Pages.ChargePages;

/// <summary>
/// Access is checked twice: the Authorize role here, and the RoleDirector wrapper in
/// BuildRenderTree, which gets RoleEnums.RefundDelivery.
/// </summary>
[Authorize(Roles = "refund_delivery")]
[Route("/bank")]
public class BankTransaction : BaseRazorComponent
{
    /// <summary>
    /// The injected services are declared with null! because dependency injection assigns them
    /// before any lifecycle method runs.
    /// </summary>
    [Inject]
    private PartnerApiService partnerApi { get; set; } = null!;

    [Inject]
    private FleetApiService fleetApi { get; set; } = null!;

    [Inject]
    private BankTransactionApiService bankTransApi { get; set; } = null!;

    [Inject]
    private TalnorenApiService talnorenApi { get; set; } = null!;

    /// <summary>
    /// Rows of the details modal, replaced on each call to loadYandexTransactions.
    /// </summary>
    private List<FleetTransaction> yatransactions = new ();
    /// <summary>
    /// Filled in LoadData; reloadTableData reads its BankData for the company rows, and HandleOk
    /// refuses to send while BankData.CompanyUuid is empty.
    /// </summary>
    private PartnerInfoModel partnerBankData = new ();
    /// <summary>
    /// The current page of records shown in the main table; LoadData replaces it on each load.
    /// </summary>
    private List<BankTransactionModel> trasanctions = new ();
    /// <summary>
    /// Shows the send modal; it is set in sendTransaction and cleared in HandleOk and HandleCancel.
    /// </summary>
    private bool _visible;
    /// <summary>
    /// Shows the details modal; it is set in openTransaction and cleared only in HandleCancel.
    /// </summary>
    private bool _visibleTransactionDetails;
    /// <summary>
    /// Backing field of amount; writes go through the property so the split table is rebuilt.
    /// </summary>
    private long _amount;
    /// <summary>
    /// Deposit balance. It is 0 when the balance response or its data is null. It gates the send
    /// button and the check in HandleOk, and it is shown in the send modal.
    /// </summary>
    private long parkBalance;
    /// <summary>
    /// Always three rows in a fixed order, Id 1, 2 and 3. withPartnerChanged and HandleOk index
    /// into it by position, so the order must stay as reloadTableData builds it.
    /// </summary>
    private List<TableData> bankDatas = new ();
    /// <summary>
    /// Null until sendTransaction picks a row; HandleOk does nothing while it is null.
    /// </summary>
    private BankTransactionModel? selectedTransaction;

    /// <summary>
    /// Each assignment, including each ValueChanged from the input box, rebuilds bankDatas. The
    /// split rows, the fee row and the summary therefore follow the typed value at once.
    /// </summary>
    private long amount
    {
        get => _amount;
        set
        {
            _amount = value;
            reloadTableData();
        }
    }

    /// <summary>
    /// The sequence numbers passed to the builder are fixed for each source position so that
    /// Blazor's diffing can match frames between renders. New elements need numbers that are not
    /// already in use.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RoleDirector>(0);
        builder.AddAttribute(1, "Role", RoleEnums.RefundDelivery);
        builder.AddAttribute(2, "Page", (RenderFragment)(pageBuilder =>
        {
            pageBuilder.OpenElement(3, "div");
            pageBuilder.AddAttribute(4, "class", "o-card");
            pageBuilder.AddAttribute(5, "style", "padding-top:16px");
            // userData comes from the base component. When it is null or lacks access, only the
            // message is shown, but the modals below are still added.
            if (userData != null && userData.Setting.IsBankTransactionAccess)
            {
                pageBuilder.OpenElement(6, "div");
                pageBuilder.AddAttribute(7, "class", "between-space-table");
                renderTransactionsTable(pageBuilder);
                pageBuilder.CloseElement();
            }
            else
            {
                pageBuilder.AddMarkupContent(118, "<div style=\"font-size: 48px;height: 100%;text-align: center;margin-top: 100px; font-weight:700;\">\r\n                    Вам нет доступ\r\n                </div>");
            }
            pageBuilder.CloseElement();

            // The footer's confirm button calls HandleOk, just as the modal's own OnOk does. The
            // keys keep the two buttons apart when the footer is re-rendered.
            RenderFragment footer = footerBuilder =>
            {
                footerBuilder.OpenComponent<Template>(119);
                footerBuilder.AddAttribute(120, "ChildContent", (RenderFragment)(buttonsBuilder =>
                {
                    buttonsBuilder.OpenComponent<Button>(121);
                    buttonsBuilder.AddAttribute(122, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleOk));
                    buttonsBuilder.AddAttribute(123, "HtmlType", "submit");
                    buttonsBuilder.AddAttribute(124, "Type", "primary");
                    buttonsBuilder.AddAttribute(125, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddMarkupContent(126, "Подтвердить и перечислить")));
                    buttonsBuilder.SetKey("submit");
                    buttonsBuilder.CloseComponent();
                    buttonsBuilder.OpenComponent<Button>(128);
                    buttonsBuilder.AddAttribute(129, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCancel));
                    buttonsBuilder.AddAttribute(130, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddMarkupContent(131, "Отменить")));
                    buttonsBuilder.SetKey("back");
                    buttonsBuilder.CloseComponent();
                }));
                footerBuilder.CloseComponent();
            };

            // Both modals share this close icon. Clicking it calls HandleCancel, which clears both
            // visibility flags.
            RenderFragment closeIcon = iconBuilder =>
            {
                iconBuilder.OpenComponent<Template>(133);
                iconBuilder.AddAttribute(134, "ChildContent", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenElement(135, "div");
                    contentBuilder.AddAttribute(136, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCancel));
                    contentBuilder.OpenComponent<IconModelClose>(137);
                    contentBuilder.CloseComponent();
                    contentBuilder.CloseElement();
                }));
                iconBuilder.CloseComponent();
            };

            // The send modal; its body comes from renderSendModalContent, and it reads
            // selectedTransaction, amount and bankDatas.
            pageBuilder.OpenComponent<Modal>(138);
            pageBuilder.AddAttribute(139, "Title", "Возмещение по доставке");
            pageBuilder.AddAttribute(140, "Visible", _visible);
            pageBuilder.AddAttribute(141, "OnOk", EventCallback.Factory.Create<MouseEventArgs>(this, HandleOk));
            pageBuilder.AddAttribute(142, "OnCancel", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCancel));
            pageBuilder.AddAttribute(143, "Width", (OneOf<string, double>)800d);
            pageBuilder.AddAttribute(144, "CloseIcon", closeIcon);
            pageBuilder.AddAttribute(145, "Footer", (OneOf<string, RenderFragment>?)footer);
            pageBuilder.AddAttribute(146, "ChildContent", (RenderFragment)renderSendModalContent);
            pageBuilder.CloseComponent();

            // The details modal is read-only, so both OK and Cancel only close it through
            // HandleCancel.
            pageBuilder.OpenComponent<Modal>(240);
            pageBuilder.AddAttribute(241, "Title", "Транзакция (Категория: Списание в счёт заказа)");
            pageBuilder.AddAttribute(242, "Visible", _visibleTransactionDetails);
            pageBuilder.AddAttribute(243, "OnOk", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCancel));
            pageBuilder.AddAttribute(244, "OnCancel", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCancel));
            pageBuilder.AddAttribute(245, "CloseIcon", closeIcon);
            pageBuilder.AddAttribute(246, "Width", (OneOf<string, double>)800d);
            pageBuilder.AddAttribute(247, "ChildContent", (RenderFragment)renderYandexTransactionsTable);
            pageBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The main records table. It takes its page size, total and loading flag from the base
    /// component's fields. A change of page index and a change of page size both go to the base
    /// PageIndexChanged.
    /// </summary>
    private void renderTransactionsTable(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Table<BankTransactionModel>>(8);
        builder.AddAttribute(9, "DataSource", trasanctions);
        builder.AddAttribute(10, "Bordered", true);
        builder.AddAttribute(11, "Size", TableSize.Small);
        builder.AddAttribute(12, "PageSize", _pageSize);
        builder.AddAttribute(13, "Total", _total);
        builder.AddAttribute(14, "Loading", _loading);
        builder.AddAttribute(15, "OnPageIndexChange", EventCallback.Factory.Create<PaginationEventArgs>(this, PageIndexChanged));
        builder.AddAttribute(16, "OnPageSizeChange", EventCallback.Factory.Create<PaginationEventArgs>(this, PageIndexChanged));
        builder.AddAttribute(17, "ChildContent", (RenderFragment<BankTransactionModel>)(context => columnsBuilder =>
        {
            // The date cell shows the record's period as one tag, DateFrom to DateTo, in the form
            // "dd MMM yyyy".
            addColumn<BankTransactionModel, DateTime>(columnsBuilder, 18, c => c.DateFrom, "Дата", cellBuilder =>
            {
                cellBuilder.OpenComponent<Tag>(22);
                cellBuilder.AddAttribute(23, "Color", "geekblue");
                cellBuilder.AddAttribute(24, "ChildContent", (RenderFragment)(tagBuilder =>
                {
                    tagBuilder.AddContent(25, context.DateFrom.ToString("dd MMM yyyy"));
                    tagBuilder.AddContent(26, " - ");
                    tagBuilder.AddContent(27, context.DateTo.ToString("dd MMM yyyy"));
                }));
                cellBuilder.CloseComponent();
            });
            // "#,##0" drops fractions and groups thousands, so 1234567 is shown as "1,234,567"
            // under a culture that uses commas.
            addColumn<BankTransactionModel, long>(columnsBuilder, 29, c => c.Amount, "Сумма",
                cellBuilder => cellBuilder.AddContent(33, context.Amount.ToString("#,##0")));
            addColumn<BankTransactionModel, long>(columnsBuilder, 35, c => c.Payed, "Оплачено",
                cellBuilder => cellBuilder.AddContent(39, context.Payed.ToString("#,##0")));
            addColumn<BankTransactionModel, int>(columnsBuilder, 41, c => c.TransactionCount, "Кол-во",
                cellBuilder => cellBuilder.AddContent(45, context.TransactionCount.ToString("#,##0")));
            // Each entry in CheckDataInfos is used as a link target that opens in a new tab,
            // labelled with its 1-based position. An empty list leaves an empty div.
            addColumn<BankTransactionModel, List<string>>(columnsBuilder, 47, c => c.CheckDataInfos, "Чек", cellBuilder =>
            {
                cellBuilder.OpenElement(51, "div");
                for (var index = 0; index < context.CheckDataInfos.Count; index++)
                {
                    cellBuilder.OpenElement(52, "div");
                    cellBuilder.AddAttribute(53, "class", "btn-add");
                    cellBuilder.AddAttribute(54, "style", "text-align: center;margin: 2px 0;");
                    cellBuilder.OpenElement(55, "a");
                    cellBuilder.AddAttribute(56, "href", context.CheckDataInfos[index]);
                    cellBuilder.AddAttribute(57, "target", "_blank");
                    cellBuilder.AddAttribute(58, "style", "color: #353535;font-weight: 600;");
                    cellBuilder.AddContent(59, index + 1);
                    cellBuilder.AddMarkupContent(60, " - Чек");
                    cellBuilder.CloseElement();
                    cellBuilder.CloseElement();
                }
                cellBuilder.CloseElement();
            });
            // The tag colour comes from statusColor and the text from the status's ToDescription
            // helper.
            addColumn<BankTransactionModel, BankTransactionStatus>(columnsBuilder, 62, c => c.Status, "Статус", cellBuilder =>
            {
                cellBuilder.OpenComponent<Tag>(66);
                cellBuilder.AddAttribute(67, "Color", statusColor(context.Status));
                cellBuilder.AddAttribute(68, "ChildContent", (RenderFragment)(tagBuilder =>
                    tagBuilder.AddContent(69, context.Status.ToDescription())));
                cellBuilder.CloseComponent();
            });
            // A missing date is shown as "---" rather than as an empty cell.
            addColumn<BankTransactionModel, DateTime?>(columnsBuilder, 71, c => c.SendDate, "Дата отправление",
                cellBuilder => cellBuilder.AddContent(75, context.SendDate.HasValue ? context.SendDate?.ToString("dd.MM.yyyy") : "---"));
            addColumn<BankTransactionModel, DateTime?>(columnsBuilder, 77, c => c.FinishedDate, "Дата завершение",
                cellBuilder => cellBuilder.AddContent(81, context.FinishedDate.HasValue ? context.FinishedDate?.ToString("dd.MM.yyyy") : "---"));

            // The action cell has content only for records in New or Error status. Records in any
            // other status get an empty cell.
            columnsBuilder.OpenComponent<ActionColumn>(83);
            columnsBuilder.AddAttribute(84, "Title", "Действие");
            columnsBuilder.AddAttribute(85, "Align", ColumnAlign.Right);
            columnsBuilder.AddAttribute(86, "Width", "90px");
            columnsBuilder.AddAttribute(87, "ChildContent", (RenderFragment)(actionBuilder =>
            {
                if (context.Status == BankTransactionStatus.New || context.Status == BankTransactionStatus.Error)
                {
                    actionBuilder.OpenElement(88, "div");
                    actionBuilder.AddAttribute(89, "class", "d-flex");
                    actionBuilder.OpenComponent<Button>(90);
                    actionBuilder.AddAttribute(91, "class", "btn-add");
                    actionBuilder.AddAttribute(92, "Style", "margin-left:16px;");
                    actionBuilder.AddAttribute(93, "Icon", "transaction");
                    // Opens the details modal and loads fleet transactions for this record's
                    // DateFrom to DateTo.
                    actionBuilder.AddAttribute(94, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => openTransaction(context)));
                    actionBuilder.AddAttribute(95, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddMarkupContent(96, "Транзакции")));
                    actionBuilder.CloseComponent();
                    // The send button, or its disabled form, appears only for rows whose Index is
                    // above 1. Rows with a lower Index show only the details button.
                    if (context.Index > 1)
                    {
                        // The deposit must be strictly above 100000 to enable the transfer.
                        // Otherwise a disabled red button is shown in its place. The deposit is
                        // read in OnInitializedAsync and again after each send.
                        if (parkBalance > 100000)
                        {
                            actionBuilder.OpenComponent<Button>(97);
                            actionBuilder.AddAttribute(98, "class", "btn-add");
                            actionBuilder.AddAttribute(99, "Style", "margin-left:16px;");
                            actionBuilder.AddAttribute(100, "Icon", "send");
                            actionBuilder.AddAttribute(101, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => sendTransaction(context)));
                            actionBuilder.AddAttribute(102, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddMarkupContent(103, "Перевод")));
                            actionBuilder.CloseComponent();
                        }
                        else
                        {
                            actionBuilder.OpenComponent<Button>(104);
                            actionBuilder.AddAttribute(105, "class", "btn-add");
                            actionBuilder.AddAttribute(106, "Style", "margin-left:16px;background: #ff7875 !important;border-color: #ff7875 !important;");
                            actionBuilder.AddAttribute(107, "Icon", "send");
                            actionBuilder.AddAttribute(108, "Disabled", true);
                            actionBuilder.AddAttribute(109, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddMarkupContent(110, "Недостаточно средств на депозите")));
                            actionBuilder.CloseComponent();
                        }
                    }
                    actionBuilder.CloseElement();
                }
            }));
            columnsBuilder.CloseComponent();
        }));
        // Custom pagination. The tuple is mapped by position: Item1 to PageSize, Item2 to Current,
        // Item3 to Total, Item4 to a class prefix, and Item5 to the change callback that the table
        // supplies.
        builder.AddAttribute(111, "PaginationTemplate", (RenderFragment<(int, int, int, string, EventCallback<PaginationEventArgs>)>)(context => paginationBuilder =>
        {
            paginationBuilder.OpenComponent<Pagination>(112);
            paginationBuilder.AddAttribute(113, "Class", context.Item4 + " my-custom-pagination");
            paginationBuilder.AddAttribute(114, "Total", context.Item3);
            paginationBuilder.AddAttribute(115, "PageSize", context.Item1);
            paginationBuilder.AddAttribute(116, "Current", context.Item2);
            paginationBuilder.AddAttribute(117, "OnChange", EventCallback.Factory.Create<PaginationEventArgs>(this, context.Item5));
            paginationBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The send modal's body, with three parts: a header with the record's Amount, Payed and the
    /// deposit; an input for the payment; and the split table with its total row.
    /// </summary>
    private void renderSendModalContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(147, "div");
        builder.AddAttribute(148, "class", "d-flex justify-content-between");
        builder.OpenElement(149, "div");
        builder.AddMarkupContent(150, "<div class=\"lbl-title-16\">\r\n                        Вся сумма услуги:\r\n                    </div>\r\n                    ");
        builder.OpenElement(151, "div");
        builder.AddAttribute(152, "class", "lbl-title-bold");
        builder.AddAttribute(153, "style", "font-size:36px;");
        // With no selection the null-conditional gives null, and nothing is rendered for the
        // value.
        builder.AddContent(154, selectedTransaction?.Amount.ToString("#,##0.00"));
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(156, "div");
        builder.AddAttribute(157, "class", "d-flex");
        builder.OpenElement(158, "div");
        builder.AddMarkupContent(159, "<div class=\"lbl-title-16\">\r\n                            Уплаченная сумма:\r\n                        </div>\r\n                        ");
        builder.OpenElement(160, "div");
        builder.AddAttribute(161, "class", "lbl-title-bold-16");
        builder.AddContent(162, selectedTransaction?.Payed.ToString("#,##0.00"));
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(164, "div");
        builder.AddAttribute(165, "style", "margin-left:56px;");
        builder.AddMarkupContent(166, "<div class=\"lbl-title-16\">\r\n                            Сумма депозита:\r\n                        </div>\r\n                        ");
        builder.OpenElement(167, "div");
        builder.AddAttribute(168, "class", "lbl-title-bold-16");
        builder.AddContent(169, parkBalance.ToString("#,##0.00"));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(171, "div");
        builder.AddAttribute(172, "class", "mb-3 mt-2");
        builder.AddMarkupContent(173, "<div class=\"lbl-title-bold\" style=\"font-size: 18px; margin-top:15px 0 10px 0\">Введите сумму оплаты</div>\r\n                ");
        // The input is bound to amount with a range of 0 to the record's MustPayed, or 0 to 0
        // before any record is chosen. The user cannot enter more than is still owed.
        builder.OpenComponent<InputNumber<long>>(174);
        builder.AddAttribute(175, "Min", 0L);
        builder.AddAttribute(176, "Max", selectedTransaction?.MustPayed ?? 0L);
        // FormatAmount adds group separators for display, and ParseAmount strips them again before
        // the text is read back as a long.
        builder.AddAttribute(177, "Formatter", new Func<long, string>(FormatAmount));
        builder.AddAttribute(178, "Parser", new Func<string, string>(ParseAmount));
        builder.AddAttribute(179, "Style", "width:100%; border-radius:10px;border: 1px solid #CACACA; background: #F5F5F5; color: #CACACA; font-size: 18px; font-weight: 700; ");
        builder.AddAttribute(180, "Value", amount);
        builder.AddAttribute(181, "ValueChanged", EventCallback.Factory.Create<long>(this, value => { amount = value; }));
        builder.AddAttribute(182, "ValueExpression", (Expression<Func<long>>)(() => amount));
        builder.CloseComponent();
        builder.CloseElement();

        // Pagination is hidden and the page size equals the row count, so all three rows always
        // show on one page.
        builder.OpenComponent<Table<TableData>>(184);
        builder.AddAttribute(185, "DataSource", bankDatas);
        builder.AddAttribute(186, "Bordered", true);
        builder.AddAttribute(187, "Size", TableSize.Small);
        builder.AddAttribute(188, "HidePagination", true);
        builder.AddAttribute(189, "PageSize", bankDatas.Count);
        builder.AddAttribute(190, "Total", bankDatas.Count);
        builder.AddAttribute(191, "ChildContent", (RenderFragment<TableData>)(context => columnsBuilder =>
        {
            // The untitled first column holds the toggle icon. A null title makes addColumn skip
            // the Title attribute. The fee row, Id 3, gets no icon. Clicks on any row reach
            // withPartnerChanged, which acts only on Id 2.
            addColumn<TableData, bool>(columnsBuilder, 192, c => c.WithPartner, null, cellBuilder =>
            {
                cellBuilder.OpenElement(195, "div");
                cellBuilder.AddAttribute(196, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => withPartnerChanged(context)));
                if (context.Id != 3)
                {
                    if (context.WithPartner)
                    {
                        cellBuilder.OpenComponent<IconCheckFilled>(197);
                        cellBuilder.CloseComponent();
                    }
                    else
                    {
                        cellBuilder.OpenComponent<IconCheck>(198);
                        cellBuilder.CloseComponent();
                    }
                }
                cellBuilder.CloseElement();
            });
            addColumn<TableData, string?>(columnsBuilder, 200, c => c.Name, "Компания");
            addColumn<TableData, string?>(columnsBuilder, 204, c => c.Inn, "ИНН");
            addColumn<TableData, string?>(columnsBuilder, 208, c => c.AccountNo, "р/с");
            // Amounts are decimal here because the split and fee multiply the long amount by
            // decimal factors.
            addColumn<TableData, decimal>(columnsBuilder, 212, c => c.Amount, "Сумма",
                cellBuilder => cellBuilder.AddContent(216, context.Amount.ToString("#,##0.00")));
            addColumn<TableData, decimal>(columnsBuilder, 218, c => c.Percent, "Процент", cellBuilder =>
            {
                cellBuilder.AddContent(222, context.Percent);
                cellBuilder.AddMarkupContent(223, " %");
            });
            columnsBuilder.OpenComponent<SummaryRow>(225);
            columnsBuilder.AddAttribute(226, "ChildContent", (RenderFragment)renderSummary);
            columnsBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The summary row. The first cell spans four columns: toggle, company, tax number and account.
    /// It is followed by the total, amount plus the 0.8% fee, and a fixed "100.8%". For example,
    /// amount 250000 gives 252,000.00, whatever the partner split is.
    /// </summary>
    private void renderSummary(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SummaryCell>(227);
        builder.AddAttribute(228, "ColSpan", 4);
        builder.AddAttribute(229, "ChildContent", (RenderFragment)(cellBuilder => cellBuilder.AddMarkupContent(230, "Итого")));
        builder.CloseComponent();
        builder.OpenComponent<SummaryCell>(232);
        builder.AddAttribute(233, "ChildContent", (RenderFragment)(cellBuilder => cellBuilder.AddContent(234, (amount * 1.008M).ToString("#,##0.00"))));
        builder.CloseComponent();
        builder.OpenComponent<SummaryCell>(236);
        builder.AddAttribute(237, "ChildContent", (RenderFragment)(cellBuilder => cellBuilder.AddContent(238, "100.8%")));
        builder.CloseComponent();
    }

    /// <summary>
    /// The details table sits in a 400px div that scrolls, without pagination, and lists every
    /// loaded row. It shares _loading with the main table.
    /// </summary>
    private void renderYandexTransactionsTable(RenderTreeBuilder builder)
    {
        builder.OpenElement(248, "div");
        builder.AddAttribute(249, "style", "overflow-y: scroll; height: 400px;");
        builder.OpenComponent<Table<FleetTransaction>>(250);
        builder.AddAttribute(251, "DataSource", yatransactions);
        builder.AddAttribute(252, "Bordered", true);
        builder.AddAttribute(253, "Size", TableSize.Small);
        builder.AddAttribute(254, "Loading", _loading);
        builder.AddAttribute(255, "HidePagination", true);
        builder.AddAttribute(256, "PageSize", yatransactions.Count);
        builder.AddAttribute(257, "Total", yatransactions.Count);
        builder.AddAttribute(258, "ChildContent", (RenderFragment<FleetTransaction>)(context => columnsBuilder =>
        {
            // Only the date column uses the format parameter; the amount column formats its own
            // content.
            addColumn<FleetTransaction, DateTime>(columnsBuilder, 259, c => c.EventDate, "Дата", format: "dd.MM.yyyy HH:mm:ss");
            addColumn<FleetTransaction, string>(columnsBuilder, 264, c => c.category_name, "Категория");
            addColumn<FleetTransaction, decimal>(columnsBuilder, 268, c => c.amount, "Сумма",
                cellBuilder => cellBuilder.AddContent(272, context.amount.ToString("#,##0.00")));
            addColumn<FleetTransaction, string>(columnsBuilder, 274, c => c.description, "Инфо");
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// A helper that adds one PropertyColumn. It uses sequence numbers from sequence to sequence+3,
    /// so callers leave gaps of at least four between columns. The title, content and format are
    /// added only when they are not null. Every caller passes either content or format, never both.
    /// </summary>
    private static void addColumn<TItem, TProp>(RenderTreeBuilder builder, int sequence, Expression<Func<TItem, TProp>> property,
        string? title, RenderFragment? content = null, string? format = null)
    {
        builder.OpenComponent<PropertyColumn<TItem, TProp>>(sequence);
        builder.AddAttribute(sequence + 1, "Property", property);
        if (title != null)
            builder.AddAttribute(sequence + 2, "Title", title);
        if (content != null)
            builder.AddAttribute(sequence + 3, "ChildContent", content);
        if (format != null)
            builder.AddAttribute(sequence + 3, "Format", format);
        builder.CloseComponent();
    }

    /// <summary>
    /// Sets the page size to 10 and reads the deposit once, before the user can press any send
    /// button.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        this._pageSize = 10;
        var balance = await talnorenApi.PartnerBalance();
        parkBalance = balance?.Data?.Balance ?? 0;
    }

    /// <summary>
    /// Loads one page of records. The loading flag and a render come first so the spinner shows
    /// while the calls run. On the first page (_pageSkip 0) LoadInitData is called before List.
    /// Partner bank data is fetched again on every load. Any exception is shown through Notice, and
    /// loading is cleared in every case.
    /// </summary>
    protected override async void LoadData()
    {
        _loading = true;
        StateHasChanged();
        try
        {
            if (_pageSkip == 0)
                await bankTransApi.LoadInitData();

            var data = await bankTransApi.List(_pageSkip, _pageSize);
            _total = data.Total;
            // A null data list becomes an empty list, so the table shows no rows rather than
            // failing.
            trasanctions = data.Data ?? new List<BankTransactionModel>();
            var partrnerData = await partnerApi.Get();
            partnerBankData = partrnerData.Data ?? new PartnerInfoModel();
        }
        catch (Exception e)
        {
            Notice.Error(e);
        }

        _loading = false;
        StateHasChanged();
    }

    private async Task loadYandexTransactions(DateTime dtFrom, DateTime dtTo)
    {
        try
        {
            // Asks for at most 100 transactions in the record's date range; a null data list
            // becomes empty.
            var response = await fleetApi.ListForBank(dtFrom, dtTo, 100);
            yatransactions = response.Data ?? new List<FleetTransaction>();
        }
        catch (Exception e)
        {
            // On failure the error is reported and the previous rows of yatransactions are kept.
            Notice.Error(e);
        }
    }

    /// <summary>
    /// Prepares the send modal for a record and opens it. It is reached only from the send button,
    /// which is shown just when the deposit is above 100000.
    /// </summary>
    private async Task sendTransaction(BankTransactionModel model)
    {
        selectedTransaction = model;
        // Assigning through the property, not _amount, is what builds bankDatas for this row
        // before the modal opens. The default is the whole amount still owed, e.g. MustPayed
        // 250000 gives a fee of 2000 and a total of 252000.
        amount = selectedTransaction.MustPayed;
        _visible = true;
        StateHasChanged();
    }

    /// <summary>
    /// The details modal opens before the load starts, so it shows while the rows are still being
    /// fetched.
    /// </summary>
    private async Task openTransaction(BankTransactionModel model)
    {
        _visibleTransactionDetails = true;
        StateHasChanged();
        await Task.Run(() => loadYandexTransactions(model.DateFrom, model.DateTo));
    }

    /// <summary>
    /// Rebuilds the three split rows from the current amount and partner bank data. Id 1 gets the
    /// whole amount at 100%, Id 2 gets 0 at 0%, and Id 3 is the 0.8% fee. Any partner toggle on Id
    /// 2 is reset to off. For example, amount 250000 gives 250000, 0 and 2000.
    /// </summary>
    private void reloadTableData()
    {
        bankDatas = new List<TableData>()
        {
            new ()
            {
                Id = 1,
                WithPartner = true,
                Name = partnerBankData.BankData?.YandexCompanyName,
                AccountNo = partnerBankData.BankData?.YandexAccountNo,
                Amount = amount * 1,
                Inn = partnerBankData.BankData?.YandexTin,
                Percent = 100,
            },
            new ()
            {
                Id = 2,
                WithPartner = false,
                Name = partnerBankData.BankData?.CompanyName,
                AccountNo = partnerBankData.BankData?.CompanyAccountNo,
                Amount = amount * 0,
                Inn = partnerBankData.BankData?.CompanyTin,
                Percent = 0,
            },
            new ()
            {
                Id = 3,
                WithPartner = true,
                Name = "Комиссия за перевод",
                AccountNo = "",
                Amount = amount * 0.008M,
                Inn = "",
                Percent = 0.8M,
            }
        };
        // Re-renders so the modal table and summary show the new rows.
        StateHasChanged();
    }

    /// <summary>
    /// Sends the payment for the chosen record. It checks, in order: a record is selected,
    /// CompanyUuid is set, and amount plus 0.8% fits in the deposit. For example, amount 100000
    /// needs 100800, so a deposit of 100500 rejects it. bankDatas[1].WithPartner tells Send whether
    /// the partner split is on.
    /// </summary>
    private async Task HandleOk(MouseEventArgs e)
    {
        if (selectedTransaction is null)
            return;
        if (string.IsNullOrEmpty(partnerBankData.BankData?.CompanyUuid))
        {
            Notice.Show("Реквизиты не настроен", "", NotificationType.Error);
            return;
        }
        if ((amount * 1.008M) > parkBalance)
        {
            Notice.Show("Итоговая сумма превышает депозит. Пожалуйста, введите меньшую сумму", "", NotificationType.Error);
            return;
        }
        // The selected model is the row object from trasanctions, so the status set below changes
        // that row directly until LoadData replaces the list.
        var res = await bankTransApi.Send(selectedTransaction, amount, bankDatas[1].WithPartner);
        if (res.IsSuccess)
        {
            selectedTransaction.Status = BankTransactionStatus.Processing;
            Notice.Success("Успешно отправлен");
        }

        else
        {
            selectedTransaction.Status = BankTransactionStatus.Error;
            Notice.Show(res.Message, "", NotificationType.Warning);
        }

        // The send took the amount from the deposit, so the next check and the buttons read it anew.
        parkBalance = (await talnorenApi.PartnerBalance())?.Data?.Balance ?? 0;
        // The modal closes and the list reloads on both success and failure.
        _visible = false;
        LoadData();
        StateHasChanged();
    }

    /// <summary>
    /// Closes both modals. selectedTransaction and amount are kept until the next sendTransaction
    /// sets them again.
    /// </summary>
    private void HandleCancel(MouseEventArgs e)
    {
        _visible = false;
        _visibleTransactionDetails = false;
        StateHasChanged();
    }

    /// <summary>
    /// Toggles the partner split, only for the Id 2 row. When it is on, row 0 gets 99% and row 1
    /// gets 1%, so amount 250000 splits into 247500 and 2500. When it is off, the split goes back
    /// to 100% and 0%. The fee row and the summary are not changed.
    /// </summary>
    private void withPartnerChanged(TableData data)
    {
        if (data.Id != 2)
            return;
        data.WithPartner = !data.WithPartner;
        bankDatas[0].Percent = data.WithPartner ? 99 : 100;
        bankDatas[0].Amount = amount * bankDatas[0].Percent / 100;
        bankDatas[1].Percent = data.WithPartner ? 1 : 0;
        bankDatas[1].Amount = amount * bankDatas[1].Percent / 100;
        StateHasChanged();
    }

    /// <summary>
    /// Maps four statuses to tag colours. Any status not listed here returns an empty string.
    /// </summary>
    private string statusColor(BankTransactionStatus Status)
    {
        string color = "";
        switch (Status)
        {
            case BankTransactionStatus.New:
                color = "#d7dbd9";
                break;
            case BankTransactionStatus.Success:
                color = "#c9f5e1";
                break;
            case BankTransactionStatus.Processing:
                color = "#3350f5";
                break;
            case BankTransactionStatus.Failed:
                color = "#ffccc7";
                break;
        }

        return color;
    }

    /// <summary>
    /// Formats the input box's value as a whole number with the current culture's group separator,
    /// e.g. 1234567 as "1,234,567" where the separator is a comma.
    /// </summary>
    private string FormatAmount(long value) => value.ToString("#,##0") ?? "";
    /// <summary>
    /// Strips a dollar sign with an optional space and every comma, so text produced by FormatAmount
    /// parses back. For example, "1,234,567" becomes "1234567".
    /// </summary>
    private string ParseAmount(string value) => Regex.Replace(value, @"\$\s?|(,*)", "");

    /// <summary>
    /// One row of the send modal's split table. Id marks the row's role, 1, 2 or 3, which the icon
    /// cell and withPartnerChanged check. Amount and Percent are decimal so that the fee and the 1%
    /// share keep their fractions.
    /// </summary>
    public class TableData
    {
        public int Id { get; set; }
        public string? Name { get; set; }
        public string? Inn { get; set; }
        public string? AccountNo { get; set; }
        public decimal Amount { get; set; }
        public decimal Percent { get; set; }
        public bool WithPartner { get; set; }
    }
}
