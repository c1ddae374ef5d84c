/*
 * Runs a park site setup flow. InitializeService sets step 1 and waits out a 30-second countdown.
 * It then opens the park site URL, built from the lowercased domain, in a new tab through
 * JavaScript, reports the site as initialized, and sets step 2.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using ZenreZo.Client.Services.MainAdminServices.ApiServices;
using ZenreZo.Client.Utils;
using ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks;

namespace ZenreZo.Client.Pages.MainAdminPages.ParksListPage.Components;

public class _AddTaxiBasePageClass : ComponentBase
{
    public int CurrentStep = 0;
    public bool loading = false;
	
    public int timer = 30;

    [Inject] public IJSRuntime? JSRuntime { get; set; }
    [Inject] public TaxiParkService? taxiParkService { get; set; }
    [Inject] public NavigationManager? NavManager { get; set; }

    public async Task InitializeService(string taxiParkName, string domain)
    {
        CurrentStep = 1;
        await StartTimer();
        loading = false;
        
        if (JSRuntime != null)
        {
            await JSRuntime.InvokeVoidAsync("openUrlInNewTab", NavManager!.ParkSiteUrl(domain.ToLower()));
        }

        if (taxiParkService != null)
        {
            await taxiParkService.SiteInitlized(taxiParkName);
        }
        CurrentStep = 2;
    }

    /// <summary>
    /// Resets to 30 and decrements once per second, re-rendering after each tick, so the caller
    /// waits about 30 seconds.
    /// </summary>
    public async Task StartTimer()
    {
        timer = 30;
        while (timer>0)
        {
            await Task.Delay(1000);
            timer--;
            StateHasChanged();
        }
    }
}
