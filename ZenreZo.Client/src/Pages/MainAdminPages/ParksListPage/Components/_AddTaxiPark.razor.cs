/*
 * Runs a modal wizard that creates a taxi park, resumes its unfinished setup, or edits its
 * settings. CurrentStep ties the code together: OnParametersSetAsync picks the starting step, and
 * HandleOk submits the form for that step. FinishConfig and FinishTalnorenChargeFill save through
 * TaxiParkService and then either advance the step or, in edit mode (step 5), close the dialog.
 * The parent hears of each close through modalState and NewTaxiPark, and loading covers every
 * service call.
 */
using AntDesign;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components;
using ZenreZo.Client.Services.MainAdminServices.ApiServices;
using ZenreZo.Library.Models.ApiModels.Config;
using ZenreZo.Library.Models.ApiModels.MainAdmin.Base;
using ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks;
using Microsoft.AspNetCore.Components.Forms;
using ZenreZo.Client.Utils.MainAdmin;
using ZenreZo.Client.Pages.BasePage;
using ZenreZo.Client.Services;
using ZenreZo.Client.Utils;
namespace ZenreZo.Client.Pages.MainAdminPages.ParksListPage.Components;

public partial class _AddTaxiPark
{
    [Inject] private IMessageService message { get; set; } = default!;

    #region [-Injection-]

    [Inject] private TaxiParkService taxiParkService { get; set; } = default!;

    #endregion
    /// <summary>
    /// Read only when isUpdate is set; its Id, Domain, Name and ConfigStep seed the wizard state.
    /// </summary>
    [Parameter] public GetTaxiParkItem TaxiPark { get; set; } = new();

    [CascadingParameter] public MainLayout MainLayout { get; set; } = default!;
    #region [-Vars & Props-]

    /// <summary>
    /// The dialog's visibility; the component clears it itself when closing and also reports false
    /// to the parent through modalState.
    /// </summary>
    [Parameter] public bool Visisblity { get; set; }
    [Parameter] public EventCallback<bool> modalState { get; set; }
    /// <summary>
    /// Gets the park id and a flag that is true only when the dialog is closed at step 4, from
    /// HandleOk or HandleCancel; the save handlers always send false.
    /// </summary>
    [Parameter] public EventCallback<(Guid id, bool setupFinished)> NewTaxiPark { get; set; }
    [Parameter] public bool isUpdate { get; set; }
    private Form<TaxiParkCreateModal> _form = new();
    private ConfigForm _formConfig = new();
    private Form<TalnorenChargeFillUpdateRequest> _formTalnorenFillCharge = new();
    private TaxiParkCreateModal model = new();
    private ApplicationSettingModel configModal = new();
    private TalnorenChargeFillUpdateRequest talnorenFillCharge = new();
    /// <summary>
    /// Stays true until OK is pressed at step 2 or 5, when HandleOk clears it just before
    /// submitting the settings form.
    /// </summary>
    private bool configValidNotRequested = true;

    private AdminApiBaseResponseModel<bool> responseModel = new();

    private AdminApiBaseResponseModel<CreateTaxiParkApiResponse> createReposne = new();

    /// <summary>
    /// Lowercases the domain before building the site address, so a Domain of "MyPark" is passed on
    /// as "mypark".
    /// </summary>
    private string url { get { return NavManager!.ParkSiteUrl(model.Domain.ToLower()); } }

    private async Task HandleCancel(MouseEventArgs e)
    {
        try
        {
            Console.WriteLine("e");
            await modalState.InvokeAsync(false);
            // Only these cases report the park on cancel; at steps 0, 1 and 3 of a new park the
            // parent gets just the modalState call.
            if (isUpdate || CurrentStep == 2 || CurrentStep == 4)
            {
                await NewTaxiPark.InvokeAsync((taxiParkId, CurrentStep == 4));
            }
            Visisblity = false;
        }
        catch (Exception ex)
        {
            ex.Error("DriverInfoPage.ActiveDateChanged");
        }
    }

    Guid taxiParkId;
    /// <summary>
    /// For an update, resumes the wizard where the park's setup stopped: ConfigStep 0 reruns
    /// initialization, 1 opens service setup (step 2), 2 opens the Talnoren accounts (step 3), and
    /// any other value except -1 enters edit mode (step 5), which hides the step bar.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        if (isUpdate && TaxiPark != null)
        {
            taxiParkId = TaxiPark.Id;
            model.Domain = TaxiPark.Domain ?? "";
            model.Name = TaxiPark.Name ?? "";
            // ConfigStep is compared as an int, so any value outside -1 to 2 falls to the edit
            // branch.
            switch ((int)TaxiPark.ConfigStep)
            {
                case -1:
                    CurrentStep = -1;
                    break;
                case 0:
                    await InitializeService(model.Name, model.Domain);
                    break;
                case 1:
                    configModal = new();
                    CurrentStep = 2;
                    break;
                case 2:
                    talnorenFillCharge = new();
                    talnorenFillCharge.TaxiParkName = TaxiPark.Name ?? "";
                    CurrentStep = 3;
                    break;
                default:
                    // Without a name, settings are not loaded and the forms keep their current
                    // values, but edit mode is still entered.
                    if (TaxiPark.Name != null) await GetSettings(TaxiPark.Name!);
                    CurrentStep = 5;
                    break;
            }
        }
        else
        {
            // A fresh model keeps a previously opened park's name and domain out of the creation
            // form.
            model = new();
            CurrentStep = 0;
            StateHasChanged();
        }
    }
    private async Task UpdateDbDomainName(EditContext editContext)
    {
    }
    private async Task OnFinish(EditContext editContext)
    {
    }

    private async Task FinishConfig(EditContext editContext)
    {
        try
        {
            loading = true;
            // Reset so a save that throws is not taken for an earlier success.
            responseModel = new();
            // The second argument is true only in edit mode, so the service can tell an edit from
            // first-time setup.
            responseModel = await taxiParkService.ConfigureTaxiPark(configModal, CurrentStep == 5);
            // In edit mode a successful save closes the dialog; during setup it advances to the
            // Talnoren step. A refused save keeps the step so the user can correct and retry.
            if (!responseModel.Success)
            {
                // Messages are started on Task.Run and not awaited, so the handler goes on without
                // waiting for the notification.
                _ = Task.Run(async () => await message.Error(responseModel.Error.Message));
            }
            else if (CurrentStep == 5)
            {
                Visisblity = false;
                await modalState.InvokeAsync(false);
                await NewTaxiPark.InvokeAsync((taxiParkId, false));
                _ = Task.Run(async () => await message.Success($"Успешно обновлено"));
            }
            else
            {
                CurrentStep = 3;
            }
            StateHasChanged();
        }
        catch (Exception ex)
        {
            _ = Task.Run(async () => await message.Error(ErrorModelGenerator.errorMessage));
            ex.Error();
        }
        finally
        {
            // In edit mode the dialog closes only after a successful save.
            if (CurrentStep == 5 && responseModel.Success)
            {
                Visisblity = false;
                StateHasChanged();
            }
            loading = false;
        }
    }

    public async Task FinishTalnorenChargeFill(EditContext editContext)
    {
        // Declared outside the try so the finally block can read it; if the service throws, the
        // fresh default is what it sees.
        AdminApiBaseResponseModel<bool> response = new();
        try
        {
            try
            {
                loading = true;
                // The name always comes from model.Name, replacing any value that
                // OnParametersSetAsync or GetSettings set on the request.
                talnorenFillCharge.TaxiParkName = model.Name;
                response = await taxiParkService.ConfigureTalnorenChargeFill(talnorenFillCharge);
                if (response.Success)
                {
                    // In edit mode a successful save closes the dialog and tells the parent;
                    // during setup it moves on to the final step 4.
                    if (CurrentStep == 5)
                    {
                        await modalState.InvokeAsync(false);
                        await NewTaxiPark.InvokeAsync((taxiParkId, false));
                        _ = Task.Run(async () => await message.Success($"Успешно обновлено"));
                    }
                    else
                    {
                        CurrentStep = 4;
                    }
                }
                else
                {
                    // On a refused save, loading is cleared and the form re-rendered before the
                    // error appears, so the user can correct and resend.
                    loading = false;
                    StateHasChanged();
                    _ = Task.Run(async () => await message.Error(response.Error.Message));
                }
            }
            catch (Exception ex)
            {
                _ = Task.Run(async () => await message.Error(ErrorModelGenerator.errorMessage));
                ex.Error();
            }
        }
        finally
        {
            // As in FinishConfig, in edit mode the dialog is hidden only after a successful save.
            if (CurrentStep == 5 && response.Success)
            {
                Visisblity = false;
                StateHasChanged();
            }
            loading = false;
        }
    }

    private async Task GetSettings(string name)
    {
        try
        {
            loading = true;

            // The two loads run one after the other; if the first throws, the Talnoren request
            // keeps its previous contents.
            configModal = await taxiParkService.GetSettings(name);

            talnorenFillCharge = await taxiParkService.GetTalnorenFillCharge(name);

            StateHasChanged();
        }
        catch (Exception ex)
        {
            _ = Task.Run(async () => await message.Error(ErrorModelGenerator.errorMessage));
            ex.Error();
        }
        finally
        {
            loading = false;
        }
    }
    /// <summary>
    /// Routes the OK button to the form of the current step; step 1 has no action and step 4 closes
    /// and reports the finished park to the parent.
    /// </summary>
    private async Task HandleOk(MouseEventArgs e)
    {
        await Task.Delay(0);
        if (CurrentStep == 0)
        {
            // Step 0 submits the park creation form, which runs its own validation before any
            // handler is called.
            _form.Submit();
        }
        else if (CurrentStep == 2 || CurrentStep == 5)
        {
            configValidNotRequested = false;
            // One settings form serves both setup (step 2) and edit mode (step 5); FinishConfig
            // uses CurrentStep to tell them apart.
            _formConfig.OnSubmit();
        }
        else if (CurrentStep == 3)
        {
            _formTalnorenFillCharge.Submit();
        }
        else if (CurrentStep == 4)
        {
            Visisblity = false;
            await modalState.InvokeAsync(false);
            await NewTaxiPark.InvokeAsync((taxiParkId, true));
        }
    }

    #endregion
}
