/*
 * Lists drivers one page at a time, with search, either with or without a PINFL, and saves a typed
 * PINFL for a driver. LoadData fetches the page for the active tab. Switching tabs drops every
 * typed input and reloads through ClearAndLoadData. A successful save drops that driver's input
 * and reloads the current page.
 */
using AntDesign;
using Microsoft.AspNetCore.Components;
using ZenreZo.Client.Components.Tab;
using ZenreZo.Client.Pages.BasePage;
using ZenreZo.Client.Services.AppApi.DriverApi;
using ZenreZo.Library.Models.ApiModels.Drivers;

namespace ZenreZo.Client.Pages.Setting;

/// <summary>
/// The drivers with and without a PINFL, searched and paged; a driver without one gets it here and
/// moves to the other tab.
/// </summary>
public partial class PinflsPage : BaseRazorComponent
{
    [Inject] private DriverPinflService pinflService { get; set; }
    [Inject] private MessageService _message { get; set; }

    PinflsTabs activeTab = PinflsTabs.WithPinfsl;
    List<DriverInfoModel> drivers = new List<DriverInfoModel>();

    /// <summary>
    /// The typed PINFL of each driver of the "Без пинфл" tab, by DriverId.
    /// </summary>
    Dictionary<string, string> pinflInputs = new Dictionary<string, string>();

    protected override async void LoadData()
    {
        try
        {
            _loading = true;
            StateHasChanged();
            var result = await pinflService.DriverList(_pageSkip, _pageSize, searchTextValue, true, withPinfl: activeTab == PinflsTabs.WithPinfsl);
            // A failed answer is shown but does not stop the method: the list and total still come
            // from Data, and are empty and 0 when it is null.
            if (!result.IsSuccess)
                Notice.Show(result.Message);
            drivers = result.Data?.Drivers ?? new List<DriverInfoModel>();
            _total = result.Data?.Total ?? 0;
        }
        catch (Exception ex)
        {
            Notice.Error(ex);
        }
        finally
        {
            _loading = false;
            StateHasChanged();
        }
    }

    void ActivateTab(object tab)
    {
        // A value that is not a PinflsTabs, or a click on the tab already open, neither clears the
        // inputs nor reloads.
        if (tab is PinflsTabs next && next != activeTab)
        {
            activeTab = next;
            pinflInputs.Clear();
            ClearAndLoadData();
        }
    }

    async Task AddPinfl(DriverInfoModel driver)
    {
        // A driver with nothing typed sends an empty string, and typed text is trimmed first.
        var pinfl = pinflInputs.GetValueOrDefault(driver.DriverId, "").Trim();
        var result = await pinflService.AddPinfl(driver.DriverId, pinfl);
        if (result.IsSuccess)
        {
            _message.Success("ПИНФЛ сохранён");
            pinflInputs.Remove(driver.DriverId);
            LoadData();
        }
        else
        {
            Notice.Show(result.Message);
        }
    }
}
