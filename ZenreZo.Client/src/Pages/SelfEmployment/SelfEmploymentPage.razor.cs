/*
 * Page for the park's drivers in self-employment: at start it loads the settings, the counts and
 * the prices, it lists drivers filtered by the active tab, and it fills a registration form for
 * the picked driver. The base OnInitialized starts the list load before OnInitializedAsync runs,
 * so the list and the settings are requested side by side. Picking a driver clears the old
 * commitent data, passes the driver to selfEmploymentRequest when that is set, and loads the
 * commitent data for the form's PINFL. When a check comes back, UpdateDriverState adjusts the
 * driver's row and reloads the counts.
 */
using AntDesign;
using Microsoft.AspNetCore.Components;
using ZenreZo.Client.Components.Tab;
using ZenreZo.Client.Pages.BasePage;
using ZenreZo.Client.Pages.SelfEmployment.Components;
using ZenreZo.Client.Services.AppApi.DriverApi;
using ZenreZo.Client.Services.SelfEmploymentApi;
using ZenreZo.Library.Models.ApiModels.Drivers;
using ZenreZo.Library.Models.ApiModels.Drivers.SelfDriverModels;
using ZenreZo.Library.Models.ApiModels.SelfEmployment;
using ZenreZo.Library.ServiceModels.CreateSelfEmployment;
using ZenreZo.Library.ServiceModels.SelfEmploymentCommitent;

namespace ZenreZo.Client.Pages.SelfEmployment;

/// <summary>
/// The park's drivers by self-employment state, the month's prices, and the registration form of
/// the picked driver (or of a typed PINFL) with its commitent information and history.
/// </summary>
public partial class SelfEmploymentPage : BaseRazorComponent
{
    [Inject] DriverSelfService driverSelfService { get; set; }
    [Inject] SelfEmploymentApiService selfEmploymentService { get; set; }

    /// <summary>
    /// This stays an empty request until OnInitializedAsync rebuilds it from the loaded settings.
    /// </summary>
    public CheckEmploymentAndCommintentReq empCommitentReq = new();

    SelfEmploymentRequest selfEmploymentRequest;
    ActiveDrivers activeDrivers;
    SelfEmploymentSettings config = new();
    bool configLoaded;
    SelfEmploymentCreate createRequest = new();

    SelfEmpCommitentTabs activeTab = SelfEmpCommitentTabs.All;
    SelfEmpDriverInfoTabs infoTab = SelfEmpDriverInfoTabs.Main;
    EmploymentCountData counts = new();
    List<DriverInfoModel> drivers = new();
    DriverInfoModel? selectedDriver;
    CheckEmploymentAndCommintentRes empCommitent = new();
    string link = "";

    DateTime selectedDate = DateTime.Now;
    SelfCommitentPriceResponse prices = new();
    bool activeDriverModal;

    protected override async Task OnInitializedAsync()
    {
        // Settings load first because the request below needs their Tin, sub-companies and
        // commitent access flag. If the call fails, the defaults of a new SelfEmploymentSettings
        // are used.
        var settings = await selfEmploymentService.GetSettings();
        if (settings.IsSuccess && settings.Data != null)
            config = settings.Data;
        empCommitentReq = new CheckEmploymentAndCommintentReq("", config.Tin, "", config.SubCompanies, config.IsCreateCommitentAccess);
        // Marks that empCommitentReq now holds the loaded settings.
        configLoaded = true;
        StateHasChanged();
        await LoadCounts();
        await LoadPrices();
    }

    async Task LoadCounts()
    {
        var response = await driverSelfService.DriverCounts();
        if (response.IsSuccess && response.Data != null)
            counts = response.Data;
        StateHasChanged();
    }

    async Task LoadPrices()
    {
        // Asks for the prices of selectedDate, which starts at today. A failed answer keeps the
        // previous prices and shows the server's message.
        var response = await driverSelfService.Prices(selectedDate);
        if (response.IsSuccess && response.Data != null)
            prices = response.Data;
        else
            Notice.Show(response.Message, "");
        StateHasChanged();
    }

    /// <summary>
    /// This is async void because it overrides a void method, so no caller waits for it. Every
    /// exception is caught here, and the finally always clears the loading flag.
    /// </summary>
    protected override async void LoadData()
    {
        try
        {
            _loading = true;
            StateHasChanged();
            // Each tab filters on one field and leaves the other null, which means no filter:
            // SelfEmployed gives (true, null), NoCommitent gives (null, false) and All gives
            // (null, null).
            var (withEmployment, withCommitent) = activeTab switch
            {
                SelfEmpCommitentTabs.SelfEmployed => ((bool?)true, (bool?)null),
                SelfEmpCommitentTabs.NoSelfEmployed => (false, null),
                SelfEmpCommitentTabs.Commitent => (null, true),
                SelfEmpCommitentTabs.NoCommitent => (null, false),
                _ => (null, null)
            };
            var response = await driverSelfService.DriverList(_pageSkip, _pageSize, searchTextValue, true, withEmployment, withCommitent);
            if (response.IsSuccess && response.Data != null)
            {
                drivers = response.Data.Drivers;
                _total = response.Data.Total;
            }
            else
                Notice.Show(response.Message, "");
        }
        catch (Exception ex)
        {
            Notice.Error(ex, "");
        }
        finally
        {
            _loading = false;
            StateHasChanged();
        }
    }

    void TabChanged(object tab)
    {
        activeTab = (SelfEmpCommitentTabs)tab;
        ClearAndLoadData();
    }

    async Task InfoTabChanged(object tab)
    {
        infoTab = (SelfEmpDriverInfoTabs)tab;
        // Only the non-main info tabs show commitent data, so only they load it.
        if (infoTab != SelfEmpDriverInfoTabs.Main)
            await LoadEmpCommitent();
    }

    async Task SelectDriver(DriverInfoModel driver)
    {
        selectedDriver = driver;
        // The previous driver's commitent data and link are cleared first, so they are not shown
        // while the new data loads, or when no load happens at all.
        empCommitent = new();
        link = "";
        selfEmploymentRequest?.UpdateRequest(new Library.Models.ApiModels.Fleets.DriverInfo { FullName = driver.Name, Pinfl = driver.Pinfl, Phone = driver.Phone }, driver.DriverId);
        await LoadEmpCommitent();
    }

    /// <summary>The commitent information and history of the PINFL in the form.</summary>
    async Task LoadEmpCommitent()
    {
        // The server is asked only for a PINFL of exactly 14 characters. With 13 characters or an
        // empty form nothing loads, and the current values stay.
        if (createRequest.pinfl.Length != 14)
            return;
        var response = await selfEmploymentService.GetEmpCommitent(getApiId(), createRequest.pinfl);
        // A failed answer leaves an empty result instead of the old one.
        empCommitent = response.IsSuccess && response.Data != null ? response.Data : new();
        // The link shown is the link of the last history entry, or empty when there is no history.
        link = empCommitent.SelfEmploymentHistories.LastOrDefault()?.Link ?? "";
        StateHasChanged();
    }

    async Task DateChanged(DateTime date)
    {
        selectedDate = date;
        await LoadPrices();
    }

    void OpenActiveDrivers(bool isActiveCommitentDrivers)
    {
        activeDriverModal = true;
        // The flag is passed to the activeDrivers component before the re-render shows the modal.
        activeDrivers.Update(isActiveCommitentDrivers);
        StateHasChanged();
    }

    void CloseActiveDrivers()
    {
        activeDriverModal = false;
    }

    /// <summary>The check of SelfEmploymentRequest answered: the driver's row and the badges follow it.</summary>
    public async void UpdateDriverState(string pinfl, string apiId, bool isSelfEmployed, bool isCommitent)
    {
        // A row matches by DriverId or by PINFL, and each only when the given value is non-empty.
        // An empty apiId therefore never matches a driver whose DriverId is also empty.
        var driver = drivers.FirstOrDefault(d => (!string.IsNullOrEmpty(apiId) && d.DriverId == apiId) || (!string.IsNullOrEmpty(pinfl) && d.Pinfl == pinfl));
        if (driver != null)
        {
            // A positive check sets true. A negative check turns true into false but keeps null or
            // false as they were: SelfEmployment null with isSelfEmployed false stays null.
            driver.SelfEmployment = isSelfEmployed ? true : driver.SelfEmployment == true ? false : driver.SelfEmployment;
            driver.IsCommitent = isCommitent;
        }
        // The counts reload even when no row matched, because the badges count all drivers and not
        // only the listed page.
        await LoadCounts();
    }

    /// <summary>
    /// The picked driver while the form holds his PINFL (any PINFL, for a driver who has none); another
    /// PINFL typed in the form is another person.
    /// </summary>
    DriverInfoModel? pickedDriver =>
        string.IsNullOrEmpty(selectedDriver?.Pinfl) || selectedDriver.Pinfl == createRequest.pinfl ? selectedDriver : null;

    /// <summary>The DriverId of the picked driver; empty for a PINFL typed without one.</summary>
    public string getApiId()
    {
        // Example: the picked driver has PINFL A. If the form holds A, his DriverId is returned;
        // if the form holds B, the result is empty.
        return pickedDriver?.DriverId ?? "";
    }

    /// <summary>After the check modal closes: the list is reloaded with the driver's row.</summary>
    public void ReRenderDriver(string apiId, string pinfl)
    {
        // Reloads the current page with the current search and tab filter.
        LoadData();
        StateHasChanged();
    }
}
