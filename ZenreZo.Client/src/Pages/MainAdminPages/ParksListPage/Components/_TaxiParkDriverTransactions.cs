/*
 * Shows a taxi park's driver transaction totals for a date range in a modal: charges and fills,
 * each with an amount and up and down commission values. A caller passes a park to Search, which
 * opens the modal, keeps the park, asks TaxiParkService for totals over the selected range, stores
 * the response in data and re-renders. The range picker's callbacks call Search again with the
 * kept park, so changing dates refreshes the totals without the caller. OnInitialized must run
 * before Search so that selectedRange already holds the previous calendar month. Both OK and
 * cancel hide the modal through HandleOk.
 */
using AntDesign;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using ZenreZo.Client.Utils.MainAdmin;
using ZenreZo.Client.Services.MainAdminServices.ApiServices;
using ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks;

namespace ZenreZo.Client.Pages.MainAdminPages.ParksListPage.Components
{
    public class _TaxiParkDriverTransactions : ComponentBase
    {
        /// <summary>
        /// Source of the totals, called only from Search.
        /// </summary>
        [Inject]
        private TaxiParkService taxiParkService {  get; set; }
        /// <summary>
        /// Passed to ErrorModelGenerator when Search fails, so the error is shown through the
        /// enclosing layout.
        /// </summary>
        [CascadingParameter] public MainLayout MainLayout { get; set; } 
        private string Title = string.Empty;
        private bool Visible;
        private bool loading;
        /// <summary>
        /// The park from the latest Search call. The picker callbacks reuse it, so it has to be set
        /// before the user can change the range.
        /// </summary>
        private GetTaxiParkItem TaxiPark;
        /// <summary>
        /// Starts as an empty response so the first render can read the display properties before
        /// any search has run.
        /// </summary>
        private TaxiParksDriverTransactionsResponse data = new TaxiParksDriverTransactionsResponse();

        /// <summary>
        /// The render tree is built by hand. Each sequence number must stay unique and fixed for
        /// its position, or Blazor's diffing will mismatch elements between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AntDesign.Modal>(0);
            builder.AddAttribute(1, "Title", this.Title);
            builder.AddAttribute(2, "Visible", this.Visible);
            // OnOk and OnCancel both point to HandleOk. Confirming and dismissing do the same
            // thing, which is to hide the modal.
            builder.AddAttribute(3, "OnOk", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Action(this.HandleOk)));
            builder.AddAttribute(4, "OnCancel", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Action(this.HandleOk)));
            builder.AddAttribute(5, "MaxBodyHeight", "70vh");
            builder.AddAttribute(6, "BodyStyle", "padding:0px;");
            builder.AddAttribute(7, "Closable", true);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)((content) =>
            {
                content.OpenElement(9, "div");
                content.AddAttribute(10, "style", "display:flex; flex-direction: column; height: 40vh; align-items: center; margin:20px;");
                // The valueless attribute matches the component's scoped CSS identifier, so the
                // isolated styles apply to this element. The same attribute is repeated on every
                // element below.
                content.AddAttribute(11, "b-pd4g01e59a");
                content.OpenElement(12, "div");
                content.AddAttribute(13, "style", "display:flex; flex-direction:column; width:100%; padding:8px; gap:6px; border-radius:10px");
                content.AddAttribute(14, "class", "card-shadow");
                content.AddAttribute(15, "b-pd4g01e59a");
                content.AddMarkupContent(16, "<span b-pd4g01e59a>\r\n                Пожалуйста, выберите дата интервала поиска\r\n            </span>\r\n            ");
                // The picker binds to selectedRange, an array of two nullable dates holding the
                // start and end. The same array also sets the month it opens on.
                content.OpenComponent<AntDesign.RangePicker<DateTime?[]?>>(17);
                content.AddAttribute(18, "Value", this.selectedRange);
                content.AddAttribute(19, "DefaultPickerValue", this.selectedRange);
                // Confirming in the picker reruns Search with the stored park and whatever
                // selectedRange holds at that moment.
                content.AddAttribute(20, "OnOk", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, new System.Func<object, System.Threading.Tasks.Task>((e) =>
               {
                   return this.Search(TaxiPark);
               })));
                // The new range must be stored before Search runs, because Search reads
                // selectedRange rather than taking dates as an argument.
                content.AddAttribute(21, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<DateTime?[]?>(this, new System.Func<DateTime?[]?, System.Threading.Tasks.Task>((e) =>
               {
                   this.selectedRange = e;
                   return this.Search(TaxiPark);
               })));
                // A range change also reruns Search for the stored park.
                content.AddAttribute(22, "OnChange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<AntDesign.DateRangeChangedEventArgs>(this, new System.Func<AntDesign.DateRangeChangedEventArgs, System.Threading.Tasks.Task>((e) =>
                {
                    return this.Search(this.TaxiPark);
                })));
                content.CloseComponent();
                content.CloseElement();
                content.AddMarkupContent(23, "\r\n        ");
                content.OpenElement(24, "div");
                content.AddAttribute(25, "style", "flex: 1; display: flex; justify-content:center;  align-items:center; width:100%;");
                content.AddAttribute(26, "b-pd4g01e59a");
                // The spinner covers the totals grid while loading is true. Search sets loading
                // and clears it again.
                content.OpenComponent<AntDesign.Spin>(27);
                content.AddAttribute(28, "Spinning", this.loading);
                content.AddAttribute(29, "Tip", "Загрузка...");
                content.AddAttribute(30, "ChildContent", (RenderFragment)((spinContent) =>
                {
                    spinContent.OpenElement(31, "div");
                    // A two-column grid. The left card shows charges with their commissions and
                    // the right card shows fills with theirs.
                    spinContent.AddAttribute(32, "style", "display: grid; grid-template-columns: 1fr 1fr; justify-content: center; align-items: center; gap: 10px;");
                    spinContent.AddAttribute(33, "b-pd4g01e59a");
                    spinContent.OpenElement(34, "div");
                    spinContent.AddAttribute(35, "style", "display:flex; flex-direction:column; justify-content:center; border-radius:10px; padding:10px;");
                    spinContent.AddAttribute(36, "class", "card-shadow");
                    spinContent.AddAttribute(37, "b-pd4g01e59a");
                    spinContent.AddMarkupContent(38, "<span style=\"color:#D9D9D9; font-size:18px; text-align:center;\" b-pd4g01e59a>\r\n                            Списания\r\n                        </span>\r\n\r\n                        ");
                    spinContent.OpenElement(39, "span");
                    spinContent.AddAttribute(40, "style", "font-size:24px; font-weight:600; text-align:center;");
                    spinContent.AddAttribute(41, "b-pd4g01e59a");
                    // The text comes straight from the service response. Each value is shown
                    // exactly as the response's display property gives it.
                    spinContent.AddContent(42, data.ChargeAmountToDisplay);
                    spinContent.CloseElement();
                    spinContent.AddMarkupContent(43, "\r\n\r\n                        ");
                    spinContent.AddMarkupContent(44, "<span style=\"color:#D9D9D9; font-size:18px; text-align:center;\" b-pd4g01e59a>\r\n                            Комиссия\r\n                        </span>\r\n                        ");
                    spinContent.OpenElement(45, "span");
                    spinContent.AddAttribute(46, "style", "font-size:20px; font-weight:500");
                    spinContent.AddAttribute(47, "b-pd4g01e59a");
                    spinContent.AddMarkupContent(48, "<span style=\"color:#D9D9D9\" b-pd4g01e59a>Up:</span> ");
                    spinContent.AddContent(49, data.ChargeCommissionUpToDisplay);
                    spinContent.CloseElement();
                    spinContent.AddMarkupContent(50, "\r\n                        ");
                    spinContent.OpenElement(51, "span");
                    spinContent.AddAttribute(52, "style", "font-size:20px; font-weight:500");
                    spinContent.AddAttribute(53, "b-pd4g01e59a");
                    spinContent.AddMarkupContent(54, "<span style=\"color:#D9D9D9\" b-pd4g01e59a> Down:</span>  ");
                    spinContent.AddContent(55, data.ChargeCommissionDownToDisplay);
                    spinContent.CloseElement();
                    spinContent.CloseElement();
                    spinContent.AddMarkupContent(56, "\r\n\r\n                    ");
                    spinContent.OpenElement(57, "div");
                    spinContent.AddAttribute(58, "style", "display:flex; flex-direction:column; justify-content:center; border-radius:10px; padding:10px;");
                    spinContent.AddAttribute(59, "class", "card-shadow");
                    spinContent.AddAttribute(60, "b-pd4g01e59a");
                    spinContent.AddMarkupContent(61, "<span style=\"color:#D9D9D9; font-size:18px; text-align:center;\" b-pd4g01e59a>\r\n                            Пополнение\r\n                        </span>\r\n\r\n                        ");
                    spinContent.OpenElement(62, "span");
                    spinContent.AddAttribute(63, "style", "font-size:24px; font-weight:600; text-align:center;");
                    spinContent.AddAttribute(64, "b-pd4g01e59a");
                    spinContent.AddContent(65, data.FillAmountToDisplay);
                    spinContent.CloseElement();
                    spinContent.AddMarkupContent(66, "\r\n                        ");
                    spinContent.AddMarkupContent(67, "<span style=\"color:#D9D9D9; font-size:18px; text-align:center;\" b-pd4g01e59a>\r\n                            Комиссия\r\n                        </span>\r\n                        ");
                    spinContent.OpenElement(68, "span");
                    spinContent.AddAttribute(69, "style", "font-size:20px; font-weight:500");
                    spinContent.AddAttribute(70, "b-pd4g01e59a");
                    spinContent.AddMarkupContent(71, "<span style=\"color:#D9D9D9\" b-pd4g01e59a>Up:</span> ");
                    spinContent.AddContent(72, data.FillCommissionUpToDisplay);
                    spinContent.CloseElement();
                    spinContent.AddMarkupContent(73, "\r\n                        ");
                    spinContent.OpenElement(74, "span");
                    spinContent.AddAttribute(75, "style", "font-size:20px; font-weight:500");
                    spinContent.AddAttribute(76, "b-pd4g01e59a");
                    spinContent.AddMarkupContent(77, "<span style=\"color:#D9D9D9\" b-pd4g01e59a> Down:</span> ");
                    spinContent.AddContent(78, data.FillCommissionDownToDisplay);
                    spinContent.CloseElement();
                    spinContent.CloseElement();
                    spinContent.CloseElement();
                }));
                content.CloseComponent();
                content.CloseElement();
                content.CloseElement();
            }));
            builder.CloseComponent();
        }
        protected override void OnInitialized()
        {
            // The start is the first day of the previous month. In January, AddMonths(-1) also
            // moves the year back, so it gives the first of December of the previous year.
            lastMonthStartDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-1);
            // The end is the day before the first of the current month, the last day of the
            // previous month. This gives 28, 29, 30 or 31 with no month-length logic.
            LastMonthEndDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddDays(-1);
            selectedRange = new DateTime?[]
            { lastMonthStartDate, LastMonthEndDate };
        }
        /// <summary>
        /// The defaults computed in OnInitialized. Search falls back to them when the picker has no
        /// range.
        /// </summary>
        private DateTime lastMonthStartDate;
        private DateTime LastMonthEndDate;
        private DateTime?[] selectedRange;

        /// <summary>
        /// Opens the modal for the given park and loads its totals for the current range. Callers
        /// include the parent and the picker callbacks, the latter passing the stored TaxiPark.
        /// </summary>
        public async Task Search(GetTaxiParkItem taxi)
        {
            try
            {
                // The modal is made visible and rendered before the request starts, so it opens
                // even if the request is slow or fails.
                this.Visible = true;
                StateHasChanged();

                // The park is stored before the request, so later picker changes target this park
                // even if this request fails.
                loading = true;
                TaxiPark = taxi;
                // A null park gives the title "TaxiPark".
                Title = taxi?.Name ?? "TaxiPark";
                Console.WriteLine(selectedRange);
                // When the range is non-empty, its first element is the start. When it is null or
                // empty, the previous-month default is used. The matching end is on the next line.
                var start = selectedRange != null && selectedRange.Length > 0 ? selectedRange[0] : lastMonthStartDate;
                var end = selectedRange != null && selectedRange.Length > 0 ? selectedRange[1] : LastMonthEndDate;
                // With no park, a freshly generated Guid is sent as the id. The awaited response
                // replaces the previous data as a whole.
                data = await taxiParkService.GetDriverTransactions(TaxiPark?.Id ?? Guid.NewGuid(), start, end);
                loading = false;
                StateHasChanged();
            }
            catch (Exception ex)
            {
                // On failure, loading is cleared and the error is reported through MainLayout. The
                // modal stays open and data keeps its earlier values.
                loading = false;
                ErrorModelGenerator.GenerateError(MainLayout, ex);
            }
        }
        private Dictionary<string, DateTime?[]> dayRanges = new Dictionary<string, DateTime?[]>()
        {
            { "Предыдущая неделя", new DateTime?[] { DateTime.Now, DateTime.Now.AddDays(-7) } },
            { "Этот месяц", new DateTime?[] { new DateTime(DateTime.Now.Year,DateTime.Now.Month,1), new DateTime(DateTime.Now.Year,DateTime.Now.Month,1).AddMonths(1).AddDays(-1) } },
            { "Предыдущий месяц", new DateTime?[] { new DateTime(DateTime.Now.Year,DateTime.Now.Month,1).AddMonths(-1), new DateTime(DateTime.Now.Year,DateTime.Now.Month,1).AddDays(-1) } }
        };
        /// <summary>
        /// Hides the modal only. The park, range and data are kept, so the next Search starts from
        /// the last picked range.
        /// </summary>
        private void HandleOk()
        {
            this.Visible = false;
            StateHasChanged();
        }
    }
}
