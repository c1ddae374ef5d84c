/*
 * Hosts a multi-step wizard inside an AntDesign modal that either creates a taxi park or reopens
 * an existing one for update. The markup is built by hand: BuildRenderTree sets up the modal, and
 * BuildModalContent picks one step component based on CurrentStep. The step components get
 * ChangeStep as a callback and move the wizard by setting CurrentStep, which triggers a re-render.
 * Values gathered in earlier steps (domain, Name, appSettings) are kept in fields and passed down
 * as parameters. On initialization a non-empty TaxiPark.Name switches to update mode, loads the
 * park's saved settings and resumes at the step matching its stored configuration stage.
 */
using AntDesign;

using Blazored.LocalStorage;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using Newtonsoft.Json;

using OneOf;


using ZenreZo.Client.Pages.BasePage;
using ZenreZo.Client.Pages.MainAdminPages.ParksListPage.Components.AddNewPark.Steps;
using ZenreZo.Client.Services.MainAdminServices.ApiServices;
using ZenreZo.Client.Utils;
using ZenreZo.Library.Models.ApiModels.Config;
using ZenreZo.Library.Models.ApiModels.MainAdmin.Settings;
using ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks;

using static System.Net.WebRequestMethods;

namespace ZenreZo.Client.Pages.MainAdminPages.ParksListPage.Components.AddNewPark;

public class AddTaxiPark : BaseRazorComponent
{
    [Inject] private SettingService settings { get; set; }

    [Parameter]
    public GetTaxiParkItem TaxiPark { get; set; } = new();

    /// <summary>
    /// Holds the park model that Step0AddPark reports through GetNewPark.
    /// </summary>
    private TaxiParkCreateModal CreateParkModal = new TaxiParkCreateModal();

    string domain = "";
    string Name = "";
    ApplicationSettingModel appSettings = new();

    /// <summary>
    /// Set during initialization when TaxiPark already has a name, meaning an existing park is
    /// being edited rather than created.
    /// </summary>
    private bool update;

    [Parameter]
    public bool Visisblity { get; set; }


    [Parameter]
    public EventCallback Hide { get; set; }
    /// <summary>
    /// Filled by the component reference capture when Step2AddPark is rendered for step 2 or 5, and
    /// null until then.
    /// </summary>
    Step2AddPark step2AddPark;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // An empty div as the footer replaces the modal's default OK and Cancel buttons, so the
        // step components drive navigation themselves.
        RenderFragment footer = footerBuilder => footerBuilder.AddMarkupContent(0, "<div></div>");

        builder.OpenComponent<Modal>(1);
        // Step 5 is the update view, so the title shows the existing park's name; every other step
        // is titled for a new park.
        builder.AddAttribute(2, "Title", CurrentStep == 5 ? "Обновление: " + TaxiPark.Name : "Новый парк");
        builder.AddAttribute(3, "Visible", Visisblity);
        builder.AddAttribute(4, "OnOk", EventCallback.Factory.Create<MouseEventArgs>(this, HandleOk));
        builder.AddAttribute(5, "Footer", new OneOf<string, RenderFragment>?(footer));
        builder.AddAttribute(6, "DefaultMaximized", true);
        builder.AddAttribute(7, "ConfirmLoading", _loading);
        builder.AddAttribute(8, "OnCancel", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCancel));
        builder.AddAttribute(9, "ChildContent", (RenderFragment)BuildModalContent);
        builder.CloseComponent();
    }

    private void BuildModalContent(RenderTreeBuilder content)
    {
        // While loading, only a spinner is rendered, so no step appears until the settings request
        // in OnInitializedAsync finishes.
        if (_loading)
        {
            content.OpenComponent<Spin>(10);
            content.CloseComponent();
            return;
        }

        // The progress indicator is hidden for the update view (5), for step 4 and for the charge
        // transactions step.
        if (CurrentStep != 5 && CurrentStep != 4 && CurrentStep != Constants.ADMIN_STEP_ADD_NEW_PARK.CHARGE_NOT_CHARGE_TRANSACTIONS)
        {
            content.OpenComponent<AddParkSteps>(11);
            content.AddAttribute(12, "CurrentStep", CurrentStep);
            content.CloseComponent();
        }

        switch (CurrentStep)
        {
            case 0:
                content.OpenComponent<Step0AddPark>(13);
                content.AddAttribute(14, "ChangeStep", EventCallback.Factory.Create<int>(this, ChangeStep));
                content.AddAttribute(15, "CreateParkModal", EventCallback.Factory.Create<TaxiParkCreateModal>(this, GetNewPark));
                content.CloseComponent();
                break;
            case Constants.ADMIN_STEP_ADD_NEW_PARK.SETUP_DATABASE:
                content.OpenComponent<Step1AddPark>(16);
                content.AddAttribute(17, "ChangeStep", EventCallback.Factory.Create<int>(this, ChangeStep));
                content.AddAttribute(18, "domainName", domain);
                content.AddAttribute(19, "ParkName", Name);
                content.CloseComponent();
                break;
            case 2:
            // Step 2 and the update view share Step2AddPark. isUpdate tells it which mode it is
            // in, and CloseModal lets it close the whole modal through Hide.
            case 5:
                content.OpenComponent<Step2AddPark>(20);
                content.AddAttribute(21, "ChangeStep", EventCallback.Factory.Create<int>(this, ChangeStep));
                content.AddAttribute(22, "Name", Name);
                content.AddAttribute(23, "appSettings", appSettings);
                content.AddAttribute(24, "isUpdate", CurrentStep == 5);
                content.AddAttribute(25, "CloseModal", EventCallback.Factory.Create(this, new Func<object, Task>(_ => Hide.InvokeAsync())));
                content.AddComponentReferenceCapture(34, value => step2AddPark = (Step2AddPark)value);
                content.CloseComponent();
                break;
            case 3:
                content.OpenComponent<Step3AddPark>(26);
                content.AddAttribute(27, "ChangeStep", EventCallback.Factory.Create<int>(this, ChangeStep));
                content.AddAttribute(28, "YandexConfig", appSettings.YandexConfig);
                content.AddAttribute(29, "ParkName", Name);
                content.CloseComponent();
                break;
            case Constants.ADMIN_STEP_ADD_NEW_PARK.CHARGE_NOT_CHARGE_TRANSACTIONS:
                content.OpenComponent<ChargeNotChargeTransactions>(30);
                content.CloseComponent();
                break;
            // Any step number not matched above falls through to the finish screen.
            default:
                content.OpenComponent<FinishAddPark>(31);
                content.AddAttribute(32, "ChangeStep", EventCallback.Factory.Create<int>(this, ChangeStep));
                content.AddAttribute(33, "Name", Name);
                content.CloseComponent();
                break;
        }
    }

    private void HandleOk()
    {
    }
    protected override async Task OnInitializedAsync()
    {
        try
        {
            _loading = true;
            // A non-empty incoming park name marks update mode; for a new park the wizard stays at
            // step 0 and no request is made.
            update = !string.IsNullOrEmpty(TaxiPark.Name);
            if (update)
            {
                var response = await settings.getParkSettings(TaxiPark.Name);
                domain = response.Domain;
                appSettings = response.appSettings;
                Name = TaxiPark.Name ?? CreateParkModal.Name;
                // Maps the park's stored configuration stage to the wizard step it reopens at; for
                // example, SettingDb reopens at step 2, and a fully configured park (Success)
                // opens the update view at step 5.
                switch (response.ConfigStep)
                {
                    case TaxiParkConfigStep.Normal:
                        CurrentStep = Constants.ADMIN_STEP_ADD_NEW_PARK.SETUP_DATABASE;
                        break;
                    case TaxiParkConfigStep.SettingDb:
                        CurrentStep = 2;
                        // The null-conditional call skips pushing settings when no Step2AddPark
                        // reference has been captured yet.
                        step2AddPark?.PutSettings(response.appSettings);
                        break;
                    case TaxiParkConfigStep.SettingService:
                        CurrentStep = 3;
                        step2AddPark?.PutSettings(response.appSettings);
                        break;
                    case TaxiParkConfigStep.Success:
                        CurrentStep = 5;
                        StateHasChanged();
                        await Task.Delay(1000);
                        StateHasChanged();
                        break;
                    default:
                        break;
                }

            }
            StateHasChanged();
        }
        catch (Exception ex)
        {
            // Errors from the settings request are shown as a notification rather than propagating
            // out of initialization.
            Notice.Error(ex, "", NotificationType.Error);
        }
        finally
        {
            // Cleared in finally so the spinner gives way to the step content even after a
            // failure.
            _loading = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Closing is left to the parent through Hide; the returned task is not awaited.
    /// </summary>
    void HandleCancel()
    {
        Hide.InvokeAsync();
    }
    /// <summary>
    /// Callback from Step0AddPark that stores the entered park, so its domain and name reach
    /// Step1AddPark and the later steps as parameters.
    /// </summary>
    private void GetNewPark(TaxiParkCreateModal CreateParkModal)
    {
        this.CreateParkModal = CreateParkModal;
        domain = CreateParkModal.Domain;
        Name = CreateParkModal.Name;
        StateHasChanged();
    }
    public int CurrentStep { get; set; } = 0;
    /// <summary>
    /// Callback handed to the step components; setting CurrentStep and re-rendering makes
    /// BuildModalContent swap in the matching step.
    /// </summary>
    private void ChangeStep(int step)
    {

        CurrentStep = step;
        StateHasChanged();
    }
}
