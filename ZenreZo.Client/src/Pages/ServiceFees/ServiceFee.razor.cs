/*
 * Code-behind for a service-fee page. OnInitialized fills a local list with eight fixed rows, and
 * OnInitializedAsync fetches the partner balance. LoadData pulls wallet debits from the API over a
 * window ending at the selected month, keeps the full result in allDebits and a tab-filtered copy
 * in debitList, then updates the total and loading flags and re-renders. Date and tab changes
 * store the new value and reload through ClearAndLoadData. MonthSum totals the selected month's
 * debits for given tabs from allDebits.
 */
using AntDesign;
using Microsoft.AspNetCore.Components;
using ZenreZo.Client.Components.Tab;
using ZenreZo.Client.Pages.BasePage;

namespace ZenreZo.Client.Pages.ServiceFees;

public partial class ServiceFee : BaseRazorComponent
{
    private DateTime selectedDate = DateTime.Now;
    private ServiceFeeTabs activeFilter;

    public class ServiceFeeModel
    {
        public int Index { get; set; }
        public string ChargeFor { get; set; } = "";
        public DateTime ChargeDate { get; set; }
        public decimal Amount { get; set; }
        public string Check { get; set; } = "";
    }

    /// <summary>
    /// Rows built in OnInitialized; their count becomes _total there, which is 8.
    /// </summary>
    private List<ServiceFeeModel> ServiceFees = new();

    protected override void OnInitialized()
    {
        ServiceFees.Add(new ServiceFeeModel()
        {
            Index = 1,
            ChargeFor = "Абонентская плата",
            ChargeDate = DateTime.Now,
            Amount = 1000000.00m,
            Check = "check"
        });

        ServiceFees.Add(new ServiceFeeModel()
        {
            Index = 2,
            ChargeFor = "Комитенты, самозанятые",
            ChargeDate = DateTime.Now,
            Amount = 1000000.00m,
            Check = "check"
        });

        ServiceFees.Add(new ServiceFeeModel()
        {
            Index = 3,
            ChargeFor = "Абонентская плата (оплата через банк)",
            ChargeDate = DateTime.Now,
            Amount = 1000000.00m,
            Check = "check"
        });

        ServiceFees.Add(new ServiceFeeModel()
        {
            Index = 4,
            ChargeFor = "Комитенты, самозанятые",
            ChargeDate = DateTime.Now,
            Amount = 1000000.00m,
            Check = "check"
        });

        ServiceFees.Add(new ServiceFeeModel()
        {
            Index = 5,
            ChargeFor = "Комитенты, самозанятые",
            ChargeDate = DateTime.Now,
            Amount = 1000000.00m,
            Check = "check"
        });

        ServiceFees.Add(new ServiceFeeModel()
        {
            Index = 6,
            ChargeFor = "Абонентская плата (оплата через банк)",
            ChargeDate = DateTime.Now,
            Amount = 1000000.00m,
            Check = "check"
        });

        ServiceFees.Add(new ServiceFeeModel()
        {
            Index = 7,
            ChargeFor = "Комитенты, самозанятые",
            ChargeDate = DateTime.Now,
            Amount = 1000000.00m,
            Check = "check"
        });

        ServiceFees.Add(new ServiceFeeModel()
        {
            Index = 8,
            ChargeFor = "Абонентская плата",
            ChargeDate = DateTime.Now,
            Amount = 1000000.00m,
            Check = "check"
        });

        _total = ServiceFees.Count;
        _loading = false;
        StateHasChanged();
    }

    private void DateChanged(DateTime date)
    {
        // The date is stored before reloading so LoadData builds its window from the new month.
        selectedDate = date;
        ClearAndLoadData();
    }

    private void ActiveteTab(object tab)
    {
        try
        {
            // Arguments that are not a ServiceFeeTabs value change nothing, but the page still
            // re-renders below.
            if (tab is ServiceFeeTabs state)
            {
                // Clicking the already active tab does not trigger a reload.
                if (activeFilter != state)
                {
                    activeFilter = state;
                    ClearAndLoadData();
                }
            }
        }
        catch (Exception ex)
        {
            Notice.Error(ex);
        }

        StateHasChanged();
    }

    private DateTime?[] dateRange = { DateTime.Today.AddYears(-1), DateTime.Today.AddDays(1) };

    [Inject]
    private Services.TalnorenApi.TalnorenApiService talnorenApi { get; set; } = default!;

    private List<Library.Models.ApiModels.MainAdmin.TaxiParks.TalnoRenWalletHistory> debitList = new();
    private long partnerBalance;

    protected override async Task OnInitializedAsync()
    {
        var response = await talnorenApi.PartnerBalance();
        // A missing response or missing data leaves the balance at 0.
        partnerBalance = response?.Data?.Balance ?? 0;
        base.OnInitialized();
    }

    protected override async void LoadData()
    {
        _loading = true;
        StateHasChanged();

        try
        {
            // Fetch data for the last 16 months
            var fromDate = new DateTime(selectedDate.AddMonths(-16).Date.Year, selectedDate.AddMonths(-16).Date.Month, 1);
            // Last tick of the selected month: for a day in March, this is the end of March 31,
            // and fromDate is November 1 sixteen months earlier.
            var toDate = new DateTime(selectedDate.Year, selectedDate.Month, 1).AddMonths(1).AddTicks(-1);
            // Each call takes a new number before awaiting, so only the most recent call still
            // matches loads when its answer arrives.
            var load = ++loads;
            var response = await talnorenApi.GetDebitList(fromDate, toDate);
            // A late answer to an earlier load (the start's, of this month) does not replace the last one's.
            if (load != loads)
                return;
            // A null Data becomes an empty list, so the filter, count and MonthSum all see zero
            // rows rather than failing.
            allDebits = response.Data ?? new List<Library.Models.ApiModels.MainAdmin.TaxiParks.TalnoRenWalletHistory>();
            // A tab other than All keeps the debits whose type is the tab's name.
            debitList = activeFilter == ServiceFeeTabs.All ? allDebits : allDebits.Where(d => d.type == activeFilter.ToString()).ToList();

            _total = debitList.Count();
            _loading = false;
            StateHasChanged();
        }
        catch (Exception ex)
        {
            // Loading is cleared on failure too, so the view does not stay in its loading state
            // after the error is shown.
            _loading = false;
            Notice.Error(ex);
            StateHasChanged();
        }
    }

    /// <summary>
    /// Holds the unfiltered debits from the last completed load; MonthSum reads this list, not
    /// debitList, so tab totals do not depend on the active tab.
    /// </summary>
    private List<Library.Models.ApiModels.MainAdmin.TaxiParks.TalnoRenWalletHistory> allDebits = new();

    /// <summary>
    /// The debits of the chosen month with one of the given tabs' types, in sums (amounts come in
    /// hundredths).
    /// </summary>
    private decimal MonthSum(params ServiceFeeTabs[] tabs) =>
        allDebits.Where(d => d.added_on?.Year == selectedDate.Year && d.added_on?.Month == selectedDate.Month && tabs.Any(t => t.ToString() == d.type))
            .Sum(d => d.amount ?? 0) / 100;
}
