/*
 * Admin sign-in page: it checks that both user name and password are filled, asks the admin
 * authentication service for a token, and goes to "/parks" when a non-empty token comes back.
 * Empty fields, a rejected login or a thrown exception all go through LoginError, which sets the
 * error flag and text. The loading flag is raised while the request runs and cleared on every exit
 * path.
 */
using AntDesign;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using ZenreZo.Client.Pages.LoginLogout;
using ZenreZo.Client.Services;
using ZenreZo.Client.Services.MainAdminServices.Auth;
using ZenreZo.Library.Enums;
using ZenreZo.Library.Models.ApiModels.MainAdmin.AuthModels;
using ZenreZo.Client.Authentication;
using ZenreZo.Library.Models.ApiModels.MainAdmin;

namespace ZenreZo.Client.Pages.MainAdminPages
{
    [Layout(typeof(LoginLayout))]
    public partial class Login : ComponentBase
    {
        [Parameter]
        public EventCallback<LoginRequest> UserData { get; set; }

        [Inject] private NavigationManager nav { get; set; } = null!;
        [Inject] private AuthenticationStateProvider AuthState { get; set; } = null!;

        [Inject] private AdminAuthenticationService authService { get; set; } = null!;

        public LoginRequest model { get; set; } = new();
        private bool loading;
        public string error { get; set; } = string.Empty;


        private bool showAuthenticationError;
        private string authenticationErrorText = "";

        private async Task OnFinish()
        {
            try
            {
                loading = true;
                // Clears the previous attempt's error so a stale message does not linger.
                showAuthenticationError = false;
                // If either field is null or empty, the service is never called and the
                // fields-missing message is shown.
                if (string.IsNullOrEmpty(model.Password) || string.IsNullOrEmpty(model.UserName))
                {
                    LoginError();
                    loading = false;
                    return;
                }
                var result = await authService.GetToken(model);
                // A null result and a result with an empty token are both treated as a failed
                // login.
                if (result != null && !string.IsNullOrEmpty(result.token))
                {
                    Sentry.SentrySdk.CaptureMessage($"Authorized: domain: admin login: {model.UserName}", Sentry.SentryLevel.Info);
                    nav.NavigateTo("/parks");
                    StateHasChanged();
                    loading = false;
                }
                else
                {
                    LoginError(true);
                }
                loading = false;
            }
            catch (Exception e)
            {
                // Exceptions are logged with the method name, then shown as the same generic login
                // failure.
                SentryLogger.Error(e, "Login.OnFinish");
                LoginError(true);
                loading = false;
                StateHasChanged();
            }
            loading = false;
            StateHasChanged();
        }

        /// <summary>
        /// The flag picks the text: true gives the failed-login message, false gives the
        /// fill-in-all-fields message.
        /// </summary>
        private void LoginError(bool error = false)
        {
            showAuthenticationError = true;
            authenticationErrorText = error ? "Ошибка при входе" : "Пожалуйста заполните все поля";
        }

        private void OnFinishFailed(EditContext editContext)
        {
        }
    }
}
