/*
 * Loads and shows one of two paged driver lists for a selected date: drivers active for a
 * commitent, or drivers created through self-employment. The isActiveCommitentDrivers flag picks
 * the list. Initialization, a mode change and a change to the registered-only filter all rerun
 * LoadData, which takes paging and search values from the base component. Each list has its own
 * field, and the paged count goes to _total.
 */
using AntDesign;
using Microsoft.AspNetCore.Components;
using ZenreZo.Client.Pages.BasePage;
using ZenreZo.Client.Services;
using ZenreZo.Client.Services.AppApi.DriverApi;
using ZenreZo.Library.Models.ApiModels.Drivers.SelfDriverModels;
using ZenreZo.Library.Models.ApiModels.SelfEmployment;

namespace ZenreZo.Client.Pages.SelfEmployment.Components
{
    public partial class ActiveDrivers : BaseRazorComponent
    {
        /// <summary>
        /// Sent to the server only when the self-employment list is shown; the active-commitent
        /// query ignores it.
        /// </summary>
        private bool onlyRegistered = true;

        [Inject] private DriverSelfService driverSelfService { get; set; }
        [Parameter] public bool activeDriverModal { get; set; }
        [Parameter] public DateTime selectedDate { get; set; }
        [Parameter] public EventCallback CloseModal { get; set; }
        private List<ActiveCommitent> activeDrivers = new();
        private List<SelfEmpCreatedDrivers> selfEmpCreatedDrivers = new();
        public bool isActiveCommitentDrivers { get; set; } = false;
        private bool _loading;
        [Parameter] public int Total { get; set; }
        public int totalCreated { get; set; }
        private void OnlyRegisteredChanged(bool value)
        {
            onlyRegistered = value;
            LoadData();
        }

        protected override void OnInitialized()
        {
            LoadData();
        }
        private void Close()
        {
            CloseModal.InvokeAsync();
        }

        /// <summary>
        /// Switches the list mode and reloads; true selects active commitent drivers.
        /// </summary>
        public void Update(bool isActDrivers)
        {
            isActiveCommitentDrivers = isActDrivers;
            LoadData();
        }

        /// <summary>
        /// Callers do not wait for this method, so results reach the UI through its StateHasChanged
        /// calls, not through a returned task.
        /// </summary>
        protected override async void LoadData()
        {
            try
            {
                _loading = true;
                StateHasChanged();
                if (isActiveCommitentDrivers)
                {
                    var activeDriversResponse = await driverSelfService.ActiveDrivers(selectedDate, _pageSkip, _pageSize, searchTextValue);
                    // On a failed response, the previous list and totals stay as they were.
                    if (activeDriversResponse.IsSuccess)
                    {
                        activeDrivers = activeDriversResponse.Data ?? new List<ActiveCommitent>();
                        _total = activeDriversResponse.Total;
                        StateHasChanged();
                    }
                }
                else
                {
                    var selfEmpCreatedDriversResponse = await driverSelfService.SelfEmpCreatedDrivers(selectedDate, onlyRegistered, _pageSkip, _pageSize, searchTextValue);
                    if (selfEmpCreatedDriversResponse.IsSuccess)
                    {
                        selfEmpCreatedDrivers = selfEmpCreatedDriversResponse.Data?.SelfEmpDrivers ?? new List<SelfEmpCreatedDrivers>();
                        _total = selfEmpCreatedDriversResponse.Total;
                        // Falls back from the server count to the list length: with a null
                        // Data.Total and three drivers returned, totalCreated is 3; with no Data,
                        // it is 0.
                        totalCreated = selfEmpCreatedDriversResponse.Data?.Total ?? selfEmpCreatedDriversResponse.Data?.SelfEmpDrivers?.Count ?? 0;
                        StateHasChanged();
                    }
                }
            }
            catch (Exception ex)
            {
                SentryLogger.Error(ex, "");
            }
            finally
            {
                // Runs after success, failure or exception, so the loading flag is always cleared.
                _loading = false;
                StateHasChanged();
            }

        }
    }
}
