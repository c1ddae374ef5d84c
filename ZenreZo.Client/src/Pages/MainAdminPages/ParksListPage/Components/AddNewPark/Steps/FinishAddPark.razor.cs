/*
 * The final step of adding a park loads the finished park's details for Name from the settings
 * service when the component initializes and keeps them in finish. OpenService and
 * SetChargeNotCategory both first get a token for the park and store it through the local storage
 * service. OpenService then records the park as current and opens its drivers page in a new
 * browser tab. SetChargeNotCategory instead asks the parent wizard to move to the charge /
 * not-charge step. Copy turns the URL and both sets of credentials in finish into a text block and
 * copies it.
 */
using AntDesign;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System.Runtime;
using ZenreZo.Client.Services;
using ZenreZo.Client.Utils;
using ZenreZo.Client.Utils.StaticDatas;
using ZenreZo.Library.Models.ApiModels.MainAdmin.Settings;
using ZenreZo.Client.Services.MainAdminServices.ApiServices;
using ZenreZo.Library.Models.ApiModels.MainAdmin.AuthModels;
namespace ZenreZo.Client.Pages.MainAdminPages.ParksListPage.Components.AddNewPark.Steps
{
    public partial class FinishAddPark
    {
        [Inject] private IJSRuntime JSRuntime { get; set; } = default!;
        [Inject] private CopyService copyService { get; set; } = default!;
        [Inject] private NavigationManager nav { get; set; } = default!;
        [Inject] private LocalStorageService local { get; set; } = default!;
        [Inject] private NoticeHelper notice { get; set; } = default!;
        [Inject] private SettingService settings { get; set; } = default!;
        [Inject] private TaxiParkService parkService { get; set; } = default!;

        [Parameter] public string Name { get; set; } = "Bravovik";
        [Parameter] public EventCallback<int> ChangeStep { get; set; } = default!;

        FinishParkResponse finish = new FinishParkResponse();
        protected override async Task OnInitializedAsync()
        {
            try
            {
                loading = true;
                // If Finish throws, finish keeps the instance created when the field was
                // initialized, so Copy still formats whatever that instance holds.
                finish = await settings.Finish(Name);

            }
            catch (Exception ex)
            {
                notice.Error(ex, "", NotificationType.Error);
            }
            finally
            {
                loading = false;
                // This runs in finally, so the view re-renders with loading cleared on both
                // success and failure.
                StateHasChanged();
            }
        }
        private async Task OpenService()
        {
            try
            {
                // The token and current park are set before the tab opens; if any of these awaits
                // throws, the tab is not opened and the error goes to the notice helper.
                LoginResponse tokenResponse = await parkService.GetToken(Name ?? "");
                await local.SetToken(tokenResponse.token);
                StaticDatas.SetPark(Name ?? "");
                // Escaping keeps the park name a single path segment, e.g. "A B" becomes "A%20B"
                // and a slash becomes "%2F".
                await JSRuntime.InvokeVoidAsync("openUrlInNewTab", "/drivers/" + Uri.EscapeDataString(Name ?? ""));
            }
            catch (Exception ex)
            {
                notice.Error(ex, "", NotificationType.Error);
            }
        }
        /// <summary>
        /// The first flag marks the initial load and the second marks the charge / not-charge setup
        /// call.
        /// </summary>
        bool loading = false; bool loadingSetChargeNotCategory = false;

        async Task SetChargeNotCategory()
        {
            // The guard returns before the loading flag is set, so an empty name shows only the
            // error notice and no spinner.
            if (string.IsNullOrEmpty(Name))
            {
                notice.Show("Извините, не удалось настроить", "", NotificationType.Error);
                return;
            }
            loadingSetChargeNotCategory = true;
            // Rendering here shows the loading state before the network call is awaited.
            StateHasChanged();
            try
            {
                LoginResponse tokenResponse = await parkService.GetToken(Name ?? "");

                await local.SetToken(tokenResponse.token);

                // The park's token is saved before switching to the charge / not-charge step, so
                // that step starts with it in local storage.
                await ChangeStep.InvokeAsync(Constants.ADMIN_STEP_ADD_NEW_PARK.CHARGE_NOT_CHARGE_TRANSACTIONS);
            }
            catch (Exception ex)
            {
                notice.Error(ex, "", NotificationType.Error);
            }
            finally
            {
                loadingSetChargeNotCategory = false;
            }
        }
        async Task Copy(string data = "")
        {
            // Lines are joined with CRLF so the copied text keeps its layout when pasted.
            string result = $"🌐URL: {finish.Url}\r\n\r\n🔶    Учетные данные администратора \r\n " +
                        $"_________________________________________________\r\n" +
                        $"👤 Имя пользователя: {finish.AdminUserName}\r\n" +
                        $"🔓 Пароль: {finish.AdminPassword} \r\n\r\n" +
                        $"🔶    Учетные данные пользователя \r\n" +
                        $" _________________________________________________\r\n" +
                        $"👤 Имя пользователя: {finish.UserUserName}\r\n" +
                        $"🔓 Пароль: {finish.UserPassword}";
            // A non-empty argument is copied as given, e.g. Copy(finish.Url) copies just the URL,
            // while a call with no argument copies the whole block.
            data = !string.IsNullOrEmpty(data) ? data : result;
            await copyService.Copy(data, "Скопировано");

        }
    }
}
