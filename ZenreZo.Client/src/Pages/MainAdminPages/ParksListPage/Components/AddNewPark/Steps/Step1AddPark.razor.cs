/*
 * Shows a centered spinner with a service-initialization tip while it counts down about ten
 * seconds. It then sets up the new park and moves the wizard on. StartTimer ticks once a second
 * and stops early once Dispose has set the flag. It then calls SettingService.dbcreated and
 * parkService.GetToken for ParkName before asking the parent for step 2.
 */
using AntDesign;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using System.Threading.Tasks;
using ZenreZo.Client.Services;
using ZenreZo.Client.Services.MainAdminServices.ApiServices;

namespace ZenreZo.Client.Pages.MainAdminPages.ParksListPage.Components.AddNewPark.Steps;

public class Step1AddPark : ComponentBase, IDisposable
{
    [Inject]
    SettingService SettingService { get; set; }
    [Inject]
    TaxiParkService parkService { get; set; }
    [Inject]
    IJSRuntime JSRuntime { get; set; }

    [Parameter]
    public string domainName { get; set; } = "";
    [Parameter]
    public string ParkName { get; set; } = "";

    [Parameter]
    public EventCallback<int> ChangeStep { get; set; }
    /// <summary>
    /// StartTimer overwrites this starting value with 10 when it runs, so the countdown lasts ten
    /// ticks of 1000 ms.
    /// </summary>
    public int timer = 30;
    bool disposed;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "display:flex; flex-direction:column; justify-content:center; align-items:center; height:70%");

        builder.OpenComponent<Spin>(2);
        builder.AddAttribute(3, "Size", "100px");
        builder.AddAttribute(4, "Style", "display:flex; justify-content:center; align-items:center; width:100%; flex-direction:column; gap:10px;");
        builder.AddAttribute(5, "Spinning", true);
        builder.AddAttribute(6, "Tip", "Инициализация службы...");
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// Initialization finishes only after the whole countdown and the setup calls, because the
    /// timer is awaited here.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await StartTimer();
    }

    // A closed wizard stops the countdown, so nothing runs for a step that is gone.
    public void Dispose() => disposed = true;

    public async Task StartTimer()
    {
        timer = 10;
        while (timer > 0)
        {
            await Task.Delay(1000);
            // The flag is checked after each delay, so a disposed component skips the re-render,
            // the setup calls and step 2.
            if (disposed) return;
            timer--;
            StateHasChanged();
        }
        if (timer <= 0)
        {
            try
            {
                await SettingService.dbcreated(ParkName);
                await parkService.GetToken(ParkName);
            }
            catch (Exception ex)
            {
                SentryLogger.Error(ex, "Step1AddPark.StartTimer");
            }

            // Step 2 is requested even when a setup call threw, since the catch only logs.
            await ChangeStep.InvokeAsync(2);
        }
    }
}
