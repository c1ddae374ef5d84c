/*
 * Renders, in a hand-written BuildRenderTree, a driver panel with two tabs: one table of the
 * driver's transactions and one of balance periods, switched by the filter field. Clicking a
 * balance row stores it in selectedBalanceModel and opens a modal. The modal's request through
 * fleetApi then fetches fleet transactions for that row's date range. The result lands in
 * FleetTransaction, which goes to the modal's child component as a parameter, and is also written
 * straight into that child through the captured yandexTransactions reference. Loading and
 * visiblity are shared by the request code and the render, so each change is followed by
 * StateHasChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using AntDesign;
using AntDesign.TableModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ZenreZo.Client.Pages.Drivers.DriverInfo;
using ZenreZo.Client.Services.FleetApi;
using ZenreZo.Client.Utils;
using ZenreZo.Library.Enums;
using ZenreZo.Library.Models.ApiModels.Drivers;
using ZenreZo.Library.Models.ApiModels.Fleets;
using static ZenreZo.Client.Components.Tab.TransactionsTabs;
using Modal = AntDesign.Modal;
using TransactionsTabs = ZenreZo.Client.Components.Tab.TransactionsTabs;

namespace ZenreZo.Client.Pages.Drivers.Components.DriverInfo;

public class MobileTransactions : ComponentBase
{
    [Inject] NoticeHelper notice { set; get; }

    [Inject] FleetApiService fleetApi { set; get; }

    /// <summary>
    /// Assigned by the reference capture inside the modal content and null until that capture runs,
    /// which is why getDetailStart checks it before writing to it.
    /// </summary>
    private YandexTransactions yandexTransactions;

    /// <summary>
    /// Holds only the result of the latest fleet request; each request replaces it rather than
    /// appending.
    /// </summary>
    [Parameter] public List<FleetTransaction> FleetTransaction { get; set; } = new();

    [CascadingParameter] public DriverInfoPage DriverInfoPage { set; get; }

    /// <summary>
    /// Besides arriving as a parameter, it is set by getDetailStart around the request and passed
    /// on to the modal child as _loading.
    /// </summary>
    [Parameter] public bool Loading { get; set; }

    [Parameter]
    public DriverDetailInfoModel driverInfo { get; set; } = new();

    /// <summary>
    /// The balance row clicked last; the balance table highlights every row whose DateFrom equals
    /// its DateFrom.
    /// </summary>
    private BalanceInfo selectedBalanceModel;

    private TransactionsTabs filter = TransactionsTabs.Transactions;

    private void filterChanged(TransactionsTabs filter)
    {
        this.filter = filter;
 
        StateHasChanged();
    }

    /// <summary>
    /// Becomes true when a detail request starts; only the modal's OK and Cancel handlers set it
    /// back to false.
    /// </summary>
    private bool visiblity = false;

    /// <summary>
    /// getDetailStart is async void and not awaited, so this row-click handler returns at its first
    /// await while the request finishes on its own.
    /// </summary>
    private void getDetail(RowData<BalanceInfo> info)
    {
        StateHasChanged();
        selectedBalanceModel = info.Data;
        getDetailStart(selectedBalanceModel);
    }

    private async void getDetailStart(BalanceInfo model)
    {
        try
        {
            // Set before the await so the first render after the click already shows the modal
            // open and loading.
            Loading = true;
            visiblity = true;

            StateHasChanged();

            // A null DriverId is sent as an empty string; the period comes from the clicked row's
            // DateFrom and DateTo.
            var result = await fleetApi.Transactions(driverInfo.DriverId ?? "", model.DateFrom, model.DateTo);
            // A failed result only raises a warning; the code goes on and uses an empty list if
            // Data is null.
            if (!result.IsSuccess)
            {
                notice.Show(result.Message, "", NotificationType.Warning);
            }

            FleetTransaction = result.Data ?? new List<FleetTransaction>();
            // Writes the new list into the child's fields directly as well as through the
            // parameter, and sets the child's filter field to null.
            if (yandexTransactions != null)
            {
                yandexTransactions.filterTransactions = FleetTransaction ?? new List<FleetTransaction>();
                yandexTransactions.filter = null;
            }
            Loading = false;
            StateHasChanged();
        }
        catch (Exception e)
        {
            // An exception escaping an async void method is not observed by any caller, so it is
            // turned into a warning notice here, and the dialog leaves its loading state.
            notice.Error(e, "", NotificationType.Warning);
            Loading = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Sequence numbers are fixed per call site so Blazor can diff renders; the two table branches
    /// use separate ranges, 16–22 and 23–31, so a tab switch swaps one table for the other.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "display:flex; flex-direction:column; gap:10px; width:100%; padding-top:10px;");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "d-flex filter-content");
        builder.AddAttribute(4, "style", "border-radius: 8px; padding:4px; background:#FAFAFA; height:40px;margin-bottom:15px;");

        builder.OpenElement(5, "div");
        // The tab equal to filter gets the active class; the other keeps the plain one.
        builder.AddAttribute(6, "class", filter == TransactionsTabs.Transactions ? "filter-item-active" : "filter-item");
        builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => filterChanged(TransactionsTabs.Transactions)));
        builder.AddContent(8, "Транзакции");
        builder.CloseElement();

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", filter == TransactionsTabs.BalanceInfo ? "filter-item-active" : "filter-item");
        builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => filterChanged(TransactionsTabs.BalanceInfo)));
        builder.AddContent(12, "Баланс инфо");
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "o-card");
        builder.AddAttribute(15, "style", "overflow-y: scroll;height: 90%;");

        if (filter == TransactionsTabs.Transactions)
        {
            builder.OpenComponent<Table<TransactionInfo>>(16);
            // The transactions tab reads driverInfo.Transactions, not the fetched FleetTransaction
            // list.
            builder.AddAttribute(17, "DataSource", (IEnumerable<TransactionInfo>)driverInfo.Transactions);
            builder.AddAttribute(18, "Responsive", true);
            builder.AddAttribute(19, "Size", TableSize.Small);
            builder.AddAttribute(20, "HidePagination", true);
            builder.AddAttribute(21, "PageSize", 100);
            // context is the row item, and columns is the builder that receives the column
            // components; the amount cell template below reads context.
            builder.AddAttribute(22, "ChildContent", (RenderFragment<TransactionInfo>)(context => columns =>
            {
                AddColumn<TransactionInfo, DateTime>(columns, 0, c => c.Date, "Дата", "dd MMM yyyy HH:mm");
                // The custom cell shows income in green and everything else in red with a leading
                // minus; "#,##0" drops decimals, so 1234.4 shows as 1,234 under a culture with
                // comma grouping.
                AddColumn<TransactionInfo, decimal>(columns, 1, c => c.Amount, "Баланс", "#,##0.00", cell =>
                {
                    cell.OpenElement(0, "div");
                    cell.AddAttribute(1, "class", "d-flex justify-content-end");
                    if (context.Type == TransactionType.Income)
                    {
                        cell.OpenElement(2, "div");
                        cell.AddAttribute(3, "style", "color:#26D29F");
                        cell.AddContent(4, context.Amount.ToString("#,##0"));
                        cell.CloseElement();
                    }
                    else
                    {
                        cell.OpenElement(5, "div");
                        cell.AddAttribute(6, "style", "color:red");
                        cell.AddContent(7, "-");
                        cell.AddContent(8, context.Amount.ToString("#,##0"));
                        cell.CloseElement();
                    }
                    // The receipt icon link is added only when Check is non-empty; its href is
                    // CheckUrl.
                    if (!string.IsNullOrEmpty(context.Check))
                    {
                        cell.OpenElement(9, "a");
                        cell.AddAttribute(10, "href", context.CheckUrl);
                        cell.AddAttribute(11, "style", "margin:0 5px;");
                        cell.AddAttribute(12, "class", "d-flex");
                        cell.OpenComponent<Icon>(13);
                        cell.AddAttribute(14, "Type", "snippets");
                        cell.AddAttribute(15, "Theme", "outline");
                        cell.CloseComponent();
                        cell.CloseElement();
                    }
                    cell.CloseElement();
                });
            }));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<Table<BalanceInfo>>(23);
            builder.AddAttribute(24, "DataSource", (IEnumerable<BalanceInfo>)driverInfo.BalanceInfos);
            builder.AddAttribute(25, "Responsive", true);
            builder.AddAttribute(26, "Size", TableSize.Small);
            builder.AddAttribute(27, "HidePagination", true);
            builder.AddAttribute(28, "OnRowClick", EventCallback.Factory.Create<RowData<BalanceInfo>>(this, getDetail));
            // Before any click selectedBalanceModel is null, so the comparison against a null
            // DateTime? is false and no row is highlighted.
            builder.AddAttribute(29, "RowClassName", (Func<RowData<BalanceInfo>, string>)(x =>
                x.Data.DateFrom == selectedBalanceModel?.DateFrom ? "danger" : ""));
            builder.AddAttribute(30, "PageSize", 100);
            builder.AddAttribute(31, "ChildContent", (RenderFragment<BalanceInfo>)(context => columns =>
            {
                // The date column shows DateTo, the end of the balance period.
                AddColumn<BalanceInfo, DateTime>(columns, 0, c => c.DateTo, "Дата", "dd MMM yyyy HH:mm");
                AddColumn<BalanceInfo, decimal>(columns, 1, c => c.Balance, "Баланс", "#,##0.00");
                AddColumn<BalanceInfo, decimal>(columns, 2, c => c.Access, "Доступный", "#,##0.00");
                AddColumn<BalanceInfo, decimal>(columns, 3, c => c.Filled, "Пополнение", "#,##0.00");
                AddColumn<BalanceInfo, decimal>(columns, 4, c => c.Charged, "Комиссия", "#,##0.00");
            }));
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseElement();

        builder.OpenComponent<Modal>(32);
        builder.AddAttribute(33, "Visible", visiblity);
        // OK and Cancel both just hide the modal; FleetTransaction and the selected row stay as
        // they are.
        builder.AddAttribute(34, "OnCancel", EventCallback.Factory.Create<MouseEventArgs>(this, e => { visiblity = false; }));
        builder.AddAttribute(35, "OnOk", EventCallback.Factory.Create<MouseEventArgs>(this, e => { visiblity = false; }));
        builder.AddAttribute(36, "Title", "Yandex транзакции");
        builder.AddAttribute(37, "DefaultMaximized", true);
        builder.AddAttribute(38, "Maximizable", false);
        builder.AddAttribute(39, "BodyStyle", "padding:8px;");
        builder.AddAttribute(40, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<YandexTransactions>(0);
            content.AddAttribute(1, "_loading", Loading);
            content.AddAttribute(2, "driverInfo", driverInfo);
            content.AddAttribute(3, "transactions", FleetTransaction);
            // Runs on each render of the modal content and refreshes the field with the current
            // child instance.
            content.AddComponentReferenceCapture(4, value => yandexTransactions = (YandexTransactions)value);
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// OpenRegion gives each column its own sequence scope, so the inner numbers 0–4 can repeat
    /// across columns, while the sequence argument orders the columns; childContent is attached as
    /// the column's ChildContent only when supplied.
    /// </summary>
    private static void AddColumn<TItem, TProp>(RenderTreeBuilder builder, int sequence, Expression<Func<TItem, TProp>> property, string title, string format, RenderFragment childContent = null)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<PropertyColumn<TItem, TProp>>(0);
        builder.AddAttribute(1, "Property", property);
        builder.AddAttribute(2, "Title", title);
        builder.AddAttribute(3, "Format", format);
        if (childContent != null)
        {
            builder.AddAttribute(4, "ChildContent", childContent);
        }
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
