/*
 * Form step of the add-park wizard that edits a park's AppConfig. The config comes from the
 * appSettings parameter when the component starts, and the public PutSettings lets a parent push
 * other settings later. Save sends the config under the park's Name and then asks the parent
 * either to close or to move on.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using ZenreZo.Client.Services.MainAdminServices.ApiServices;
using ZenreZo.Client.Utils;
using ZenreZo.Client.Utils.MainAdmin;
using ZenreZo.Library.Models.ApiModels.Config;
using ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks;
using ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks.NewFolder;

namespace ZenreZo.Client.Pages.MainAdminPages.ParksListPage.Components.AddNewPark.Steps
{
    /// <summary>
    /// The park's service settings: saved with configurePark, then the wizard goes on to the
    /// transaction categories, or, when updating a finished park, closes.
    /// </summary>
    public partial class Step2AddPark
    {
        [Inject] private SettingService settings { get; set; } = default!;
        [Inject] private NoticeHelper notice { get; set; } = default!;

        [Parameter] public EventCallback<int> ChangeStep { get; set; }
        [Parameter] public string Name { get; set; } = "";
        [Parameter] public ApplicationSettingModel appSettings { get; set; } = new();
        [Parameter] public bool isUpdate { get; set; }
        [Parameter] public EventCallback CloseModal { get; set; }

        AppConfig config = new();
        bool loading = false;

        protected override void OnInitialized()
        {
            PutSettings(appSettings);
        }

        public void PutSettings(ApplicationSettingModel appSettings)
        {
            // A missing settings object or a missing Config falls back to a new AppConfig, so the
            // form always has an object to bind.
            config = appSettings?.Config ?? new AppConfig();
            // Re-renders because PutSettings can be called from outside the component's own event
            // handling.
            StateHasChanged();
        }

        async Task Save(EditContext editContext)
        {
            try
            {
                // The finally block resets loading, so the flag clears on success and on failure
                // alike.
                loading = true;
                await settings.configurePark(new AppConfigureRequest { ParkName = Name, Config = config });
                if (isUpdate)
                {
                    notice.Success("Успешно обновлено");
                    await CloseModal.InvokeAsync();
                }
                else
                {
                    await ChangeStep.InvokeAsync(3);
                }
            }
            catch (Exception e)
            {
                // Shows the message that ErrorModelGenerator takes from the exception text, or the
                // raw text when it returns null.
                notice.Show(ErrorModelGenerator.GetErrorMessage(e.Message) ?? e.Message);
            }
            finally
            {
                loading = false;
            }
        }
    }
}
