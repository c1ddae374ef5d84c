/*
 * Blazor admin page, built in code rather than markup, that shows per-taxi-park driver statistics
 * on one of two tabs. OnInitializedAsync reads the login info and then calls Load. Load picks a
 * service call by activeFilter. The price-stats tab fetches a whole month for selectedDate into
 * DataToDisplay, and the monthly tab sends a paged request over dateRange and stores that page in
 * monthStatData. Each user action (search, date or range change, self-employed toggle, tab switch,
 * page change) updates this shared state, sets the page and calls Load again. BuildRenderTree
 * reads the same state to draw a toolbar and the matching AntDesign table, or NoAccessPage when
 * the user name is empty or isModifier is set.
 */
using System.Linq.Expressions;
using System.Net.NetworkInformation;
using AntDesign;
using AntDesign.TableModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ZenreZo.Client.Utils.MainAdmin;
using OneOf;
using ZenreZo.Client.Components;
using ZenreZo.Client.Components.Icons;
using ZenreZo.Client.Components.Tab;
using ZenreZo.Client.Pages.BasePage;
using ZenreZo.Client.Resources.Words;
using ZenreZo.Client.Services.MainAdminServices.ApiServices;
using ZenreZo.Client.Utils.StaticDatas;
using ZenreZo.Library.Models.ApiModels.MainAdmin.AuthModels;
using ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks;
using static System.Net.Mime.MediaTypeNames;

namespace ZenreZo.Client.Pages.MainAdminPages.ParkDriverStat
{
    /// <summary>
    /// Requires an authenticated user. Render output uses hand-picked sequence numbers in separate
    /// ranges per helper (toolbar 100s, price table 200s, monthly table 300s), because Blazor's
    /// diff expects each number to stand for one fixed place in the code.
    /// </summary>
    [Authorize]
    [Route("/driverStats")]
    public class ParkDriverStats : BaseRazorComponent
    {

        [Inject]
        private StatsService StatsService { get; set; }


        /// <summary>
        /// Month chosen on the price-stats tab; it also forms the export link's date. It starts at
        /// DateTime.Now, so it carries the current time of day until the picker replaces it.
        /// </summary>
        DateTime selectedDate = DateTime.Now;

        /// <summary>
        /// Rows of the price-stats tab, kept sorted by Total descending; the summary row counts and
        /// sums over this list.
        /// </summary>
        List<DriversStats> DataToDisplay = new();

        List<DriversStats> Data = new List<DriversStats> { };
        /// <summary>
        /// Current page of the monthly tab, replaced on every monthly load.
        /// </summary>
        List<ParkSelfEmpMonthLyReport> monthStatData = new List<ParkSelfEmpMonthLyReport>();

        /// <summary>
        /// Sent to getPartnerDatas; flipped by changeFilter and shown as the checked or unchecked
        /// icon.
        /// </summary>
        bool onlySelfEmployeds = false;
        /// <summary>
        /// Drives the full-page spinner in BuildRenderTree, and only during OnInitializedAsync;
        /// data loads use the inherited _loading instead.
        /// </summary>
        private bool loading;
        DateTime today = DateTime.Today;
        /// <summary>
        /// Start and end months for the monthly tab. Both begin as today; OnInitializedAsync moves
        /// the start back one month, giving a range from the same day last month to today.
        /// </summary>
        DateTime[] dateRange =
            new DateTime[]
                {
                   DateTime.Today,
                    DateTime.Today
                };

        /// <summary>
        /// Selected tab; it starts as the enum's default value and decides both which service Load
        /// calls and which toolbar and table are drawn.
        /// </summary>
        StatsTab activeFilter;
        /// <summary>
        /// Created empty so the UserName check in BuildRenderTree has an object to read before the
        /// cookie value arrives.
        /// </summary>
        LoginInfo _loginInfo = new();

        /// <summary>
        /// One request object reused for every monthly load; Load overwrites all five of its fields
        /// before each send, so no value from an earlier request leaks through.
        /// </summary>
        GetMonthLyReportRequest monthlyReportReq = new GetMonthLyReportRequest();

        /// <summary>
        /// Added as a valueless attribute to each element so that scoped CSS rules selecting on
        /// this attribute match the page's elements.
        /// </summary>
        private const string ScopeId = "b-v4voem63d4";
        /// <summary>
        /// Custom .NET number format: grouped digits, no decimals, then the suffix. For example,
        /// 1234567 gives "1,234,567 UZS" where the current culture's group separator is a comma,
        /// and 0 gives "0 UZS".
        /// </summary>
        private const string MoneyFormat = "#,##0 UZS";
        private const string BadgeStyle = "flex:1; background:  var(--color-button-main);border-radius: 10px;font-size: 12px; padding:2px 8px; margin: 0 8px;cursor:pointer";
        private const string TotalBadgeStyle = "background:  var(--color-button-main);border-radius: 10px;font-size: 12px; padding:2px 8px; margin: 0 8px;cursor:pointer; flex:1;";
        /// <summary>
        /// Relative download path; AddExportLink appends the selected month as ddMMyy.
        /// </summary>
        private const string ExportUrl = "api/Stats/Download?date=";

        /// <summary>
        /// Shows the spinner only while login info is read from cookies, then clears it and renders
        /// before calling Load, so the first fetch shows in the table's own loading state rather
        /// than the spinner.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // AddMonths clamps the day when the earlier month is shorter, e.g. day 31 of a month
            // that follows a 30-day month becomes day 30.
            dateRange[0] = dateRange[0].AddMonths(-1);
            loading = true;
            StaticDatas.RemovePark();
            mainLayout.ChangedState();

            // Page size set before the first load; it equals Load's default take of 10.
            _pageSize = 10;
            _loginInfo = await cookies.GetLoginInfo();

            loading = false;
            this.StateHasChanged();
            await Load();
        }



        /// <summary>
        /// The stats branch ignores skip and take and loads the whole month. The monthly branch
        /// passes skip and take.
        /// </summary>
        private async Task Load(int skip = 0, int take = 10)
        {
            try
            {

                // Sets the inherited _loading and re-renders, so the tables show loading and
                // Search and changeFilter ignore new input until the finally block clears it.
                _loading = true;
                StateHasChanged();

                if (activeFilter == StatsTab.ParkDriverPriceStats)
                {
                    var data = await StatsService.getPartnerDatas(selectedDate, searchTextValue, onlySelfEmployeds);
                    _total = data.Total;
                    // Sorted here so the park with the largest Total comes first; _total comes
                    // from the response, not from the list length.
                    DataToDisplay = data.List.OrderByDescending(o => o.Total).ToList();
                }
                else
                {

                    // Search text, page window and month range are copied in on each call, so the
                    // request always reflects the current state.
                    monthlyReportReq.query = searchTextValue;
                    monthlyReportReq.skip = skip;
                    monthlyReportReq.take = take;
                    monthlyReportReq.start = dateRange[0];
                    monthlyReportReq.end = dateRange[1];

                    var data = await StatsService.GetActiveDriversMonthlyReport(monthlyReportReq);

                    // monthStatData holds only the current page, while _total is the response's
                    // overall count that the pagination uses.
                    monthStatData = data.List;
                    _total = data.Total;
                }





            }
            catch (Exception ex)
            {
                // Any failure is handed to ErrorModelGenerator for display on the layout. The
                // earlier DataToDisplay or monthStatData stays as it was, because both are
                // assigned only after the awaited call returns.
                ErrorModelGenerator.GenerateError(mainLayout, ex);

            }
            finally
            {
                // Runs on success and on failure alike, so the loading flag that guards search and
                // the filter toggle is always released.
                _loading = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Bound to both the page-index and page-size events of the monthly table. It stores the
        /// new index and size first, because the table's PageIndex and PageSize attributes read
        /// these fields on the next render. It then reloads with _pageSkip as skip and the new size
        /// as take.
        /// </summary>
        private async Task PageChanged(PaginationEventArgs args)
        {


            _pageIndex = args.Page;
            _pageSize = args.PageSize;
            await Load(_pageSkip, _pageSize);
            StateHasChanged();
        }

        /// <summary>
        /// Async void so it fits the Action&lt;string&gt; handed to SearchControl; Load catches its
        /// own errors. Input arriving while a load runs is dropped, not queued. A new search goes
        /// back to page 1 and calls Load with its defaults, skip 0 and take 10.
        /// </summary>
        public async void Search(string search)
        {
            if (!_loading)
            {
                searchTextValue = search;

                // Set before the awaited Load, so a second search arriving meanwhile fails the
                // check above.
                _loading = true;
                _pageIndex = 1;
                await Load();

                StateHasChanged();
            }
        }

        /// <summary>
        /// Clearing is switched off on the picker, but a null still falls back to today. Only the
        /// price-stats tab shows this picker, and that branch of Load ignores skip and take.
        /// </summary>
        async void DateChanged(DateTime? dateTime)
        {
            selectedDate = dateTime ?? DateTime.Today;
            _pageIndex = 1;
            await Load();
        }



        /// <summary>
        /// Either end left empty falls back to the default range of one month ago to today. Unlike
        /// Search, there is no _loading check here.
        /// </summary>
        async Task OnTimeRangeChange(DateRangeChangedEventArgs args)
        {
            dateRange[0] = args.Dates[0] ?? DateTime.Today.AddMonths(-1);
            dateRange[1] = args.Dates[1] ?? DateTime.Today;
            _pageIndex = 1;
            await Load();
        }

        /// <summary>
        /// True for a fixed time after the export button is clicked; while set, the button is
        /// disabled and shows its spinner.
        /// </summary>
        private bool exportLoading;
        /// <summary>
        /// Does not fetch the file itself: the anchor that AddExportLink renders inside the button
        /// carries the download. This handler only keeps the button busy for 8000 ms and then
        /// re-enables it.
        /// </summary>
        async Task ExportExecl()
        {
            exportLoading = true;
            StateHasChanged();
            await Task.Delay(8000);
            exportLoading = false;
            StateHasChanged();
        }


        /// <summary>
        /// Toggles the self-employed filter and reloads page 1. It is ignored while a load runs, so
        /// the flag cannot change without a matching reload.
        /// </summary>
        async Task changeFilter()
        {
            if (!_loading)
            {
                onlySelfEmployeds = !onlySelfEmployeds;
                _pageIndex = 1;
                await Load();
            }
        }


        /// <summary>
        /// MyTab passes the tab as object, and only a StatsTab value changes activeFilter. Every
        /// call, even for the same tab or a non-StatsTab value, resets to page 1 and reloads.
        /// </summary>
        async void ActiveteTab(object tab)
        {
            if (tab is StatsTab)
            {
                var selectedTab = (StatsTab)tab;
                if (activeFilter != selectedTab)
                {

                    activeFilter = selectedTab;

                }
            }
            _pageIndex = 1;
            await Load();
            StateHasChanged();
        }

        /// <summary>
        /// Three outcomes inside one outer column: the spinner while login info loads, the card
        /// with toolbar and table, or NoAccessPage. Only one of the two tables is drawn, chosen by
        /// activeFilter.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "gap:16px; height:75vh; display:flex; flex-direction:column;");
            builder.AddAttribute(2, ScopeId);

            if (loading)
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "style", "display:flex; height:70%; width:100%; justify-content:center; align-items:center;");
                builder.AddAttribute(5, ScopeId);
                builder.OpenComponent<Spin>(6);
                builder.CloseComponent();
                builder.CloseElement();
            }
            else if (!string.IsNullOrEmpty(_loginInfo.UserName) && !isModifier)
            {
                // Reached only with a non-empty UserName and isModifier false.
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "o-card");
                builder.AddAttribute(9, "style", "padding-top:1px");
                builder.AddAttribute(10, ScopeId);

                BuildToolbar(builder);

                if (activeFilter == StatsTab.ParkDriverPriceStats)
                    BuildDriverStatsTable(builder);
                else
                    BuildMonthlyReportTable(builder);

                builder.CloseElement();
            }
            else
            {
                builder.OpenComponent<NoAccessPage>(11);
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Shows _total from the last load and the tab switcher, then controls for the active tab.
        /// The price tab gets the self-employed toggle, search, month picker and export button; the
        /// monthly tab gets a month range picker and search.
        /// </summary>
        private void BuildToolbar(RenderTreeBuilder builder)
        {
            builder.OpenElement(100, "div");
            builder.AddAttribute(101, "style", "display:flex; flex-wrap:wrap; justify-content:space-between; align-items:center; padding:8px");
            builder.AddAttribute(102, ScopeId);

            builder.OpenElement(103, "div");
            builder.AddAttribute(104, "style", "height:100%; justify-content:center; align-items:center");
            builder.AddAttribute(105, ScopeId);
            builder.AddMarkupContent(106, "Total: ");
            builder.AddContent(107, _total);
            builder.CloseElement();

            // The region gives AddStatsTab its own sequence space, so it can start its numbers at
            // 0 without clashing with this method's.
            builder.OpenRegion(108);
            AddStatsTab(builder);
            builder.CloseRegion();

            if (activeFilter == StatsTab.ParkDriverPriceStats)
            {
                builder.OpenElement(110, "div");
                builder.AddAttribute(111, "class", "flexer");
                builder.AddAttribute(112, ScopeId);

                builder.OpenElement(113, "div");
                builder.AddAttribute(114, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, changeFilter));
                builder.AddAttribute(115, "style", "display:flex; flex-direction:row; gap:4px;");
                builder.AddAttribute(116, ScopeId);
                // The two icons use different sequence numbers, 117 and 118, so flipping the
                // toggle makes the diff swap the component instead of updating one in place.
                if (onlySelfEmployeds)
                    builder.OpenComponent<IconCheckFilled>(117);
                else
                    builder.OpenComponent<IconCheck>(118);
                builder.CloseComponent();
                builder.AddMarkupContent(119, "<span " + ScopeId + ">Только самозанятость</span>");
                builder.CloseElement();

                // AddSearch takes 120 to 123; the next element starts at 125.
                AddSearch(builder, 120);

                builder.OpenElement(125, "div");
                builder.AddAttribute(126, "style", "display:flex; flex-direction:row; justify-content:center; align-items:center; gap:10px;");
                builder.AddAttribute(127, ScopeId);
                builder.AddMarkupContent(128, "<span " + ScopeId + ">Период:</span>");

                builder.OpenComponent<DatePicker<DateTime?>>(129);
                builder.AddAttribute(130, "Style", "box-shadow: 0px 0px 10px 0px #0000001A; border-radius:10px; height:42px");
                builder.AddAttribute(131, "Value", (DateTime?)selectedDate);
                // Blazor assigns attribute values to component parameters without conversion, so
                // the bool is cast to the OneOf form the picker's Disabled takes.
                builder.AddAttribute(132, "Disabled", (OneOf<bool, bool[]>)_loading);
                builder.AddAttribute(133, "Picker", "month");
                builder.AddAttribute(134, "AllowClear", false);
                builder.AddAttribute(135, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, DateChanged));
                builder.CloseComponent();

                // Disabled while a load runs or the export timer is on. A click starts the timer
                // in ExportExecl while the link inside does the download.
                builder.OpenComponent<Button>(136);
                builder.AddAttribute(137, "Disabled", _loading || exportLoading);
                builder.AddAttribute(138, "Loading", exportLoading);
                builder.AddAttribute(139, "class", "btn-add");
                builder.AddAttribute(140, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ExportExecl));
                builder.AddAttribute(141, "ChildContent", (RenderFragment)AddExportLink);
                builder.CloseComponent();

                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(150, "div");
                builder.AddAttribute(151, "style", "display:flex; flex-direction:row; gap:10px;");
                builder.AddAttribute(152, ScopeId);

                builder.OpenComponent<RangePicker<DateTime?[]>>(153);
                builder.AddAttribute(154, "OnChange", EventCallback.Factory.Create<DateRangeChangedEventArgs>(this, OnTimeRangeChange));
                builder.AddAttribute(155, "Picker", "month");
                // Gives the picker its starting range from dateRange; later picks come back
                // through OnTimeRangeChange.
                builder.AddAttribute(156, "DefaultValue", new DateTime?[] { dateRange[0], dateRange[1] });
                builder.AddAttribute(157, "AllowClear", false);
                builder.CloseComponent();

                AddSearch(builder, 160);

                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Month is listed first, then price stats; picking an item calls ActiveteTab.
        /// </summary>
        private void AddStatsTab(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MyTab>(0);
            builder.AddAttribute(1, "ActiveTab", activeFilter);
            builder.AddAttribute(2, "ChangeTab", EventCallback.Factory.Create<object>(this, ActiveteTab));
            builder.AddAttribute(3, "Rectangular", true);
            builder.AddAttribute(4, "MyTabItemm", (RenderFragment)(tabs =>
            {
                tabs.OpenComponent<MyTabItem>(0);
                tabs.AddAttribute(1, "Tab", StatsTab.Month);
                tabs.CloseComponent();
                tabs.OpenComponent<MyTabItem>(2);
                tabs.AddAttribute(3, "Tab", StatsTab.ParkDriverPriceStats);
                tabs.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Uses sequence to sequence + 3, so callers must leave four free numbers. Both tabs share
        /// searchTextValue, so a search term carries over when the tab changes.
        /// </summary>
        private void AddSearch(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenComponent<SearchControl>(sequence);
            builder.AddAttribute(sequence + 1, "Value", searchTextValue);
            builder.AddAttribute(sequence + 2, "OnSearch", (Action<string>)Search);
            builder.AddAttribute(sequence + 3, "WrapperStyle", "max-width:350px; display:flex; justify-content:center; align-items:center;");
            builder.CloseComponent();
        }

        /// <summary>
        /// The href is built at render time from selectedDate as two-digit day, month and year
        /// without separators, so the link follows whichever month is selected. The browser
        /// requests the file straight from this link.
        /// </summary>
        private void AddExportLink(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "a");
            builder.AddAttribute(1, "target", "_blank");
            builder.AddAttribute(2, "download");
            builder.AddAttribute(3, "style", "padding:6px;");
            builder.AddAttribute(4, "class", "btn-add");
            builder.AddAttribute(5, "href", ExportUrl + selectedDate.ToString("ddMMyy"));
            builder.AddAttribute(6, ScopeId);
            builder.AddContent(7, Strings.ExportExcel);
            builder.CloseElement();
        }

        /// <summary>
        /// Returns a reusable fragment that draws the icon type followed by the text as a column
        /// header. It captures only its arguments, so it can be built once and shared across rows.
        /// </summary>
        private static RenderFragment ColumnTitle<TIcon>(string text) where TIcon : IComponent => builder =>
        {
            builder.OpenComponent<Template>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(inner =>
            {
                inner.OpenElement(0, "a");
                inner.AddAttribute(1, "class", "d-flex align-items-center");
                inner.AddAttribute(2, "style", "font-size:17px; gap:6px;");
                inner.AddAttribute(3, ScopeId);
                inner.OpenComponent<TIcon>(4);
                inner.CloseComponent();
                inner.AddMarkupContent(5, "<span style=\"color:black\" " + ScopeId + ">" + text + "</span>");
                inner.CloseElement();
            }));
            builder.CloseComponent();
        };

        /// <summary>
        /// The two header fragments are built once per render and captured by the per-row column
        /// lambda. Pagination is hidden because Load fetches the full list for this tab, though the
        /// template is still passed.
        /// </summary>
        private void BuildDriverStatsTable(RenderTreeBuilder builder)
        {
            var selfEmploymentTitle = ColumnTitle<IconSelfEmployment>("Самозанятый");
            var commitentTitle = ColumnTitle<IconCommitent>("Комитент");

            builder.OpenComponent<Table<DriversStats>>(200);
            builder.AddAttribute(201, "DataSource", (IEnumerable<DriversStats>)DataToDisplay);
            builder.AddAttribute(202, "Loading", _loading);
            builder.AddAttribute(203, "Responsive", true);
            builder.AddAttribute(204, "HidePagination", true);
            builder.AddAttribute(205, "Total", _total);
            builder.AddAttribute(206, "ScrollY", "65vh");
            builder.AddAttribute(207, "Size", TableSize.Small);
            // ChildContent receives a row item, so each column's content below reads from that
            // row.
            builder.AddAttribute(208, "ChildContent", (RenderFragment<DriversStats>)(context => b => BuildDriverStatsColumns(b, context, selfEmploymentTitle, commitentTitle)));
            builder.AddAttribute(209, "PaginationTemplate", (RenderFragment<(int, int, int, string, EventCallback<PaginationEventArgs>)>)PaginationTemplate);
            builder.CloseComponent();
        }

        /// <summary>
        /// Columns sit 10 sequence numbers apart because AddPropertyColumn uses up to seven numbers
        /// from its start. Each column sorts by its Property expression while its content shows a
        /// formatted or composite view; for example, the Total column sorts by Total but shows
        /// TotalDis.
        /// </summary>
        private void BuildDriverStatsColumns(RenderTreeBuilder builder, DriversStats context, RenderFragment selfEmploymentTitle, RenderFragment commitentTitle)
        {
            AddPropertyColumn(builder, 0, (DriversStats c) => c.TaxiParkName, "Название таксопарка",
                content: b => b.AddContent(0, context.TaxiParkName), sortable: true);

            // The header comes from the icon title template, so the plain title is null.
            AddPropertyColumn(builder, 10, (DriversStats c) => c.SelfEmployedCount, null, selfEmploymentTitle,
                b => AddEmploymentCounts(b, context), sortable: true);

            AddPropertyColumn(builder, 20, (DriversStats c) => c.CommitentCount, null, commitentTitle,
                b => AddCommitentCounts(b, context), sortable: true);

            AddPropertyColumn(builder, 30, (DriversStats c) => c.Prices.SelfCount, "Зарегистрировано самозанятых",
                content: b => AddCountAndSum(b, context.Prices.SelfCount, context.Prices.SelfSum, context.Prices.ErrorMessage), sortable: true);

            AddPropertyColumn(builder, 40, (DriversStats c) => c.Prices.CommitentCount, "Активные водители",
                content: b => AddCountAndSum(b, context.Prices.CommitentCount, context.Prices.CommitentSum, context.Prices.ErrorMessage), sortable: true);

            AddPropertyColumn(builder, 50, (DriversStats c) => c.Total, "Общий",
                content: b => b.AddContent(0, context.TotalDis), sortable: true);

            // A row whose Prices carries an ErrorMessage shows it in red instead of the sum.
            AddPropertyColumn(builder, 60, (DriversStats c) => c.Prices.totalSum, "Общая сумма",
                content: b =>
                {
                    if (string.IsNullOrEmpty(context.Prices.ErrorMessage))
                        AddTotalSum(b, context.Prices.totalSum.ToString(MoneyFormat));
                    else
                        AddError(b, context.Prices.ErrorMessage);
                }, sortable: true);

            // The summary row takes 70, after the last column's numbers 60 to 66.
            builder.OpenComponent<SummaryRow>(70);
            builder.AddAttribute(71, "ChildContent", (RenderFragment)AddSummaryCells);
            builder.CloseComponent();
        }

        /// <summary>
        /// Each optional attribute has a fixed offset from sequence, so an attribute keeps the same
        /// number whether or not the earlier ones are present. Sortable is added only when true and
        /// ColSpan only when above 0; otherwise the column keeps its own defaults.
        /// </summary>
        private static void AddPropertyColumn<TItem, TProp>(RenderTreeBuilder builder, int sequence, Expression<Func<TItem, TProp>> property, string title,
            RenderFragment titleTemplate = null, RenderFragment content = null, bool sortable = false, int colSpan = 0)
        {
            builder.OpenComponent<PropertyColumn<TItem, TProp>>(sequence);
            if (sortable)
                builder.AddAttribute(sequence + 1, "Sortable", true);
            if (colSpan > 0)
                builder.AddAttribute(sequence + 2, "ColSpan", colSpan);
            builder.AddAttribute(sequence + 3, "Property", property);
            if (title != null)
                builder.AddAttribute(sequence + 4, "Title", title);
            if (titleTemplate != null)
                builder.AddAttribute(sequence + 5, "TitleTemplate", titleTemplate);
            if (content != null)
                builder.AddAttribute(sequence + 6, "ChildContent", content);
            builder.CloseComponent();
        }

        /// <summary>
        /// Draws two groups: the plain icon with Employment, and a red-filled icon with
        /// NotEmploymentCancel and NotEmploymentNone joined by a slash, so 3 and 7 show as "3/7".
        /// </summary>
        private static void AddEmploymentCounts(RenderTreeBuilder builder, DriversStats context)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "display:flex; flex-direction:row; gap:8px");
            builder.AddAttribute(2, ScopeId);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "style", " flex-direction:row; display:flex; gap:4px; align-items:center;");
            builder.AddAttribute(5, ScopeId);
            builder.OpenComponent<IconSelfEmployment>(6);
            builder.CloseComponent();
            builder.AddContent(7, " ");
            builder.OpenElement(8, "span");
            builder.AddAttribute(9, ScopeId);
            builder.AddContent(10, context.EmploymentCount.Employment);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "style", " flex-direction:row; display:flex; gap:4px; align-items:center;");
            builder.AddAttribute(13, ScopeId);
            builder.OpenComponent<IconSelfEmployment>(14);
            builder.AddAttribute(15, "FillColor", "#FF0000");
            builder.CloseComponent();
            builder.AddContent(16, " ");
            builder.OpenElement(17, "span");
            builder.AddAttribute(18, ScopeId);
            builder.AddContent(19, context.EmploymentCount.NotEmploymentCancel);
            builder.AddContent(20, "/");
            builder.AddContent(21, context.EmploymentCount.NotEmploymentNone);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Shows Commitent and NotCommitent joined by a slash, e.g. 12 and 4 as "12/4".
        /// </summary>
        private static void AddCommitentCounts(RenderTreeBuilder builder, DriversStats context)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", " flex-direction:row; display:flex; gap:4px;");
            builder.AddAttribute(2, ScopeId);
            builder.OpenComponent<IconCommitent>(3);
            builder.CloseComponent();
            builder.AddContent(4, " ");
            builder.OpenElement(5, "span");
            builder.AddAttribute(6, ScopeId);
            builder.AddContent(7, context.EmploymentCount.Commitent);
            builder.AddContent(8, "/");
            builder.AddContent(9, context.EmploymentCount.NotCommitent);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// A non-empty ErrorMessage replaces the whole cell with red text and returns before any
        /// count is drawn. The int sum widens to long when passed to AddCountAndBadge.
        /// </summary>
        private static void AddCountAndSum(RenderTreeBuilder builder, int count, int sum, string errorMessage)
        {
            if (!string.IsNullOrEmpty(errorMessage))
            {
                AddError(builder, errorMessage);
                return;
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "display:flex; flex-direction:row;");
            builder.AddAttribute(2, ScopeId);
            AddCountAndBadge(builder, count, sum);
            builder.CloseElement();
        }

        /// <summary>
        /// Same count-and-badge layout as a row cell, but the sum is a long so totals across many
        /// parks fit.
        /// </summary>
        private static void AddSummaryTotals(RenderTreeBuilder builder, int count, long sum)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex align-items-center");
            builder.AddAttribute(2, ScopeId);
            AddCountAndBadge(builder, count, sum);
            builder.CloseElement();
        }

        /// <summary>
        /// Starts at 10 so it can follow callers' own elements at 0 to 2 in the same builder. Draws
        /// the count, then the sum in a money-format badge, e.g. 150000 as "150,000 UZS".
        /// </summary>
        private static void AddCountAndBadge(RenderTreeBuilder builder, int count, long sum)
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "style", "flex:1;");
            builder.AddAttribute(12, ScopeId);
            builder.AddContent(13, count);
            builder.CloseElement();

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "style", BadgeStyle);
            builder.AddAttribute(16, ScopeId);
            builder.AddContent(17, sum.ToString(MoneyFormat));
            builder.CloseElement();
        }

        /// <summary>
        /// Takes text that is already formatted and right-aligns it in a badge.
        /// </summary>
        private static void AddTotalSum(RenderTreeBuilder builder, string text)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "display:flex; flex-direction:row; width:100%; justify-content:end;");
            builder.AddAttribute(2, ScopeId);
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "style", TotalBadgeStyle);
            builder.AddAttribute(5, ScopeId);
            builder.AddContent(6, text);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Sequence numbers start at 20 to keep clear of the other helpers that may share a
        /// builder.
        /// </summary>
        private static void AddError(RenderTreeBuilder builder, string errorMessage)
        {
            builder.OpenElement(20, "span");
            builder.AddAttribute(21, "style", "color:red;");
            builder.AddAttribute(22, ScopeId);
            builder.AddContent(23, errorMessage);
            builder.CloseElement();
        }

        /// <summary>
        /// The cells match the seven table columns. The count spans the first three (park name,
        /// self-employed, commitent); then come self-employed count and sum, commitent count and
        /// sum, an empty cell under the Total column, and the grand total. Each value is recomputed
        /// from DataToDisplay on every render, so two parks with self sums 100 and 200 give a self
        /// badge of "300 UZS".
        /// </summary>
        private void AddSummaryCells(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SummaryCell>(0);
            builder.AddAttribute(1, "Fixed", "bottom");
            builder.AddAttribute(2, "ColSpan", 3);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(b =>
            {
                b.OpenElement(0, "div");
                b.AddAttribute(1, "style", " font-weight:600;");
                b.AddAttribute(2, ScopeId);
                b.AddMarkupContent(3, "Всего: ");
                // This counts the rows loaded, not the _total reported by the server.
                b.AddContent(4, DataToDisplay.Count());
                b.CloseElement();
            }));
            builder.CloseComponent();

            AddSummaryCell(builder, 10, b => AddSummaryTotals(b,
                DataToDisplay.Sum(s => s.Prices.SelfCount),
                DataToDisplay.Sum(s => (long)s.Prices.SelfSum)));

            AddSummaryCell(builder, 20, b => AddSummaryTotals(b,
                DataToDisplay.Sum(s => s.Prices.CommitentCount),
                DataToDisplay.Sum(s => (long)s.Prices.CommitentSum)));

            builder.OpenComponent<SummaryCell>(30);
            builder.AddAttribute(31, "Fixed", "bottom");
            builder.AddAttribute(32, "style", "");
            builder.CloseComponent();

            // The sums across parks are added up as long: Enumerable.Sum on int is checked and
            // would throw OverflowException during rendering for a total above int.MaxValue.
            AddSummaryCell(builder, 40, b => AddTotalSum(b,
                DataToDisplay.Sum(s => (long)s.Prices.CommitentSum + s.Prices.SelfSum).ToString(MoneyFormat)));
        }

        /// <summary>
        /// Uses sequence to sequence + 2.
        /// </summary>
        private static void AddSummaryCell(RenderTreeBuilder builder, int sequence, RenderFragment content)
        {
            builder.OpenComponent<SummaryCell>(sequence);
            builder.AddAttribute(sequence + 1, "Fixed", "bottom");
            builder.AddAttribute(sequence + 2, "ChildContent", content);
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps AntDesign's Pagination with an extra CSS class. The table supplies size, index,
        /// total and its own change handler, and this forwards that handler through OnChange.
        /// </summary>
        private RenderFragment PaginationTemplate((int PageSize, int PageIndex, int Total, string PaginationClass, EventCallback<PaginationEventArgs> HandlePageChange) context) => builder =>
        {
            builder.OpenComponent<Pagination>(0);
            builder.AddAttribute(1, "Class", context.PaginationClass + " my-custom-pagination");
            builder.AddAttribute(2, "Total", context.Total);
            builder.AddAttribute(3, "PageSize", context.PageSize);
            builder.AddAttribute(4, "Current", context.PageIndex);
            builder.AddAttribute(5, "OnChange", EventCallback.Factory.Create<PaginationEventArgs>(this, context.HandlePageChange));
            builder.CloseComponent();
        };

        /// <summary>
        /// Paging is done on the server: PageIndex, PageSize and Total come from the fields that
        /// Load and PageChanged set, and both page events go to PageChanged, which fetches the new
        /// page. HeaderTemplate and RowTemplate draw the two-level header and the nested month
        /// rows, while ColumnDefinitions and ChildContent each declare four columns.
        /// </summary>
        private void BuildMonthlyReportTable(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Table<ParkSelfEmpMonthLyReport>>(300);
            builder.AddAttribute(301, "DataSource", (IEnumerable<ParkSelfEmpMonthLyReport>)monthStatData);
            builder.AddAttribute(302, "Loading", _loading);
            builder.AddAttribute(303, "Responsive", true);
            builder.AddAttribute(304, "Bordered", true);
            builder.AddAttribute(305, "PageIndex", _pageIndex);
            builder.AddAttribute(306, "PageSize", _pageSize);
            builder.AddAttribute(307, "Total", _total);
            builder.AddAttribute(308, "ScrollY", "65vh");
            builder.AddAttribute(309, "Size", TableSize.Small);
            builder.AddAttribute(310, "OnPageSizeChange", EventCallback.Factory.Create<PaginationEventArgs>(this, PageChanged));
            builder.AddAttribute(311, "OnPageIndexChange", EventCallback.Factory.Create<PaginationEventArgs>(this, PageChanged));
            builder.AddAttribute(312, "ColumnDefinitions", (RenderFragment<ParkSelfEmpMonthLyReport>)(context => AddColumnDefinitions));
            builder.AddAttribute(313, "HeaderTemplate", (RenderFragment<ParkSelfEmpMonthLyReport>)(context => b => BuildMonthlyHeader(b, context)));
            builder.AddAttribute(314, "RowTemplate", (RenderFragment<RowData<ParkSelfEmpMonthLyReport>>)(context => b => BuildMonthlyRow(b, context.Data)));
            builder.AddAttribute(315, "ChildContent", (RenderFragment<ParkSelfEmpMonthLyReport>)(context => b => BuildMonthlyColumns(b, context)));
            builder.AddAttribute(316, "PaginationTemplate", (RenderFragment<(int, int, int, string, EventCallback<PaginationEventArgs>)>)PaginationTemplate);
            builder.CloseComponent();
        }

        /// <summary>
        /// Four definitions, one per column declared in BuildMonthlyColumns. Reusing sequence
        /// number 0 inside the loop is allowed because every pass comes from the same place in the
        /// code.
        /// </summary>
        private static void AddColumnDefinitions(RenderTreeBuilder builder)
        {
            for (var i = 0; i < 4; i++)
            {
                builder.OpenComponent<ColumnDefinition>(0);
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Draws two header rows. The first has Name, Tin and Total spanning both rows, with
        /// "Month" spanning five columns between them. The second splits those five into Month (1),
        /// Amount (2), Comitent (1) and Samazaynetest (1), matching the cells BuildMonthlyRow puts
        /// in each month row.
        /// </summary>
        private void BuildMonthlyHeader(RenderTreeBuilder builder, ParkSelfEmpMonthLyReport context)
        {
            builder.OpenComponent<TableRow>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(b =>
            {
                AddBoundHeader(b, 0, context.Name, value => context.Name = value, () => context.Name);
                AddBoundHeader(b, 10, context.Tin, value => context.Tin = value, () => context.Tin);
                AddSimpleHeader(b, 20, 5, "Month");
                AddBoundHeader(b, 30, context.Total, value => context.Total = value, () => context.Total);
            }));
            builder.CloseComponent();

            builder.OpenComponent<TableRow>(2);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(b =>
            {
                AddSimpleHeader(b, 0, 1, "Month");
                AddSimpleHeader(b, 10, 2, "Amount");
                AddSimpleHeader(b, 20, 1, "Comitent");
                AddSimpleHeader(b, 30, 1, "Samazaynetest");
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Passes Field, FieldChanged and FieldExpression together, Blazor's two-way binding
        /// pattern, so a change in the header writes back through setValue into the context object.
        /// Every bound header spans two rows and one column and is sortable.
        /// </summary>
        private void AddBoundHeader<TValue>(RenderTreeBuilder builder, int sequence, TValue value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression)
        {
            builder.OpenComponent<TableHeader<TValue>>(sequence);
            builder.AddAttribute(sequence + 1, "RowSpan", 2);
            builder.AddAttribute(sequence + 2, "ColSpan", 1);
            builder.AddAttribute(sequence + 3, "Sortable", true);
            builder.AddAttribute(sequence + 4, "Field", value);
            builder.AddAttribute(sequence + 5, "FieldChanged", EventCallback.Factory.Create<TValue>(this, setValue));
            builder.AddAttribute(sequence + 6, "FieldExpression", valueExpression);
            builder.CloseComponent();
        }

        /// <summary>
        /// Plain-text header with the given column span, using sequence to sequence + 2.
        /// </summary>
        private static void AddSimpleHeader(RenderTreeBuilder builder, int sequence, int colSpan, string text)
        {
            builder.OpenComponent<SimpleTableHeader>(sequence);
            builder.AddAttribute(sequence + 1, "ColSpan", colSpan);
            builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(b => b.AddContent(0, text)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Draws one table row per park: Name and Tin, then a middle cell spanning five columns
        /// that holds one nested row per monthlyReports entry, then TotalStr. An empty
        /// monthlyReports leaves the middle cell blank. Each nested row spans 1 + 2 + 1 + 1 = 5
        /// columns, so its cells line up under the second header row.
        /// </summary>
        private static void BuildMonthlyRow(RenderTreeBuilder builder, ParkSelfEmpMonthLyReport report)
        {
            builder.OpenComponent<TableRow>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(b =>
            {
                // The month rows are nested inside the middle cell, not siblings of this row, so
                // Name, Tin and Total span this row only.
                var rowSpan = 1;

                AddCell(b, 0, rowSpan, 1, report.Name);
                AddCell(b, 10, rowSpan, 1, report.Tin);

                b.OpenComponent<TableCell>(20);
                b.AddAttribute(21, "ColSpan", 5);
                b.AddAttribute(22, "ChildContent", (RenderFragment)(cells =>
                {
                    foreach (var item in report.monthlyReports)
                    {
                        cells.OpenComponent<TableRow>(0);
                        cells.AddAttribute(1, "ChildContent", (RenderFragment)(row =>
                        {
                            AddCell(row, 0, null, 1, item.Date);
                            AddCell(row, 10, null, 2, item.AmountStr);
                            AddCell(row, 20, null, 1, item.CommitentCount);
                            AddCell(row, 30, null, 1, item.SelfEmpCount);
                        }));
                        cells.CloseComponent();
                    }
                }));
                b.CloseComponent();

                AddCell(b, 30, rowSpan, 1, report.TotalStr);
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// RowSpan is set only when given, so the nested month cells pass null and keep the
        /// default. Content may be any object and is rendered through AddContent.
        /// </summary>
        private static void AddCell(RenderTreeBuilder builder, int sequence, int? rowSpan, int colSpan, object content)
        {
            builder.OpenComponent<TableCell>(sequence);
            if (rowSpan.HasValue)
                builder.AddAttribute(sequence + 1, "RowSpan", rowSpan.Value);
            builder.AddAttribute(sequence + 2, "ColSpan", colSpan);
            builder.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(b => b.AddContent(0, content)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Four property columns, matching the four ColumnDefinitions. The month column spans five,
        /// and the last column is titled Amount but bound to TotalStr. Only the Name column is
        /// given its own content.
        /// </summary>
        private static void BuildMonthlyColumns(RenderTreeBuilder builder, ParkSelfEmpMonthLyReport context)
        {
            AddPropertyColumn(builder, 0, (ParkSelfEmpMonthLyReport c) => c.Name, "Название таксопарка",
                content: b => b.AddContent(0, context.Name));
            AddPropertyColumn(builder, 10, (ParkSelfEmpMonthLyReport c) => c.Tin, "Tin");
            AddPropertyColumn(builder, 20, (ParkSelfEmpMonthLyReport c) => c.monthlyReports, "Month", colSpan: 5);
            AddPropertyColumn(builder, 30, (ParkSelfEmpMonthLyReport c) => c.TotalStr, "Amount");
        }
    }
}
