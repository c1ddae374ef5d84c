/*
 * The first step of adding a park collects creation data in a form bound to CreateParkRequest and
 * sends it to the taxi park service. Before sending, it normalizes a short phone number. On
 * success it advances the wizard to database setup, hands the submitted request to the parent, and
 * starts a fresh model. Tab selection sets the park type on the current request.
 */
using AntDesign;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using ZenreZo.Client.Components.Tab;
using ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks;
using ZenreZo.Client.Services.MainAdminServices.ApiServices;
using ZenreZo.Client.Utils;
using ZenreZo.Client.Utils.MainAdmin;

namespace ZenreZo.Client.Pages.MainAdminPages.ParksListPage.Components.AddNewPark.Steps
{
   

    public partial class Step0AddPark
    {   
        [Inject] private IJSRuntime JSRuntime { get; set; } = default!;
        
        [Inject] private NoticeHelper notice { get; set; } = default!;
        [Inject] private TaxiParkService taxiParkService { get; set; } = default!;

        [Parameter] public EventCallback<int> ChangeStep { get; set; }
        [Parameter] public EventCallback<TaxiParkCreateModal> CreateParkModal { get; set; }


        /// <summary>
        /// Form model; it is replaced with a new instance after each successful creation.
        /// </summary>
        TaxiParkCreateModal CreateParkRequest = new();
        Form<TaxiParkCreateModal> createPark = new();
        async Task CreatePark(EditContext editContext)
        {
            try
            {
                string phone = CreateParkRequest.Phone;
                if (!string.IsNullOrEmpty(phone))
                {
                    // A 9-character number gets the +998 prefix, e.g. "901234567" becomes
                    // "+998901234567"; any other length is sent unchanged.
                    if (phone.Length == 9)
                    {
                        CreateParkRequest.Phone = "+998" + phone;
                    }
                }

               

                var createResult = await taxiParkService.CreateTaxiPark(CreateParkRequest);

                // When Success is false, nothing is shown and the form keeps its values on this
                // step.
                if (createResult.Success)
                {
                    await ChangeStep.InvokeAsync(Constants.ADMIN_STEP_ADD_NEW_PARK.SETUP_DATABASE);
                    await CreateParkModal.InvokeAsync(CreateParkRequest);

                    // Reassigning the field leaves the object passed to the parent untouched, so
                    // the parent still holds the submitted values.
                    CreateParkRequest = new TaxiParkCreateModal();
                }

            }
            catch (Exception e)
            {
                // Any exception shows the shared message from ErrorModelGenerator rather than the
                // exception's own text.
                notice.Show(ErrorModelGenerator.errorMessage, "", NotificationType.Error);
            }
            finally
            {
                loading = false;
                StateHasChanged();
            }
        }

        TaxiParkType activeFilter;
        private void ActiveteTab(object tab)
        {
            // A tab value that is not a TaxiParkType changes nothing but still triggers a
            // re-render.
            if (tab is TaxiParkType)
            {
                TaxiParkType selectedType = (TaxiParkType)tab;
                // Selecting the tab that is already active leaves the request's Type as it is.
                if (activeFilter != selectedType)
                {
                    activeFilter = selectedType;
                    CreateParkRequest.Type = selectedType;
                }
            }
            StateHasChanged();
        }

        bool loading = false;


    }
}
