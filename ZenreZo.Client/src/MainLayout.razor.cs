/*
 * Code-behind for the authorized main layout: on first render it checks authorization and, if the
 * user is signed in, loads the current user's profile and partner balance from the APIs, then
 * falls back to cookie login info for the user name. The first dot-separated part of the host
 * decides some behavior: on the "offer" subdomain the API loads are skipped and errors do not
 * redirect to login. Menu helpers decide visibility from the user's AccessPages list. Admins can
 * open a wallet-transaction modal whose wallet list loads on a detached task. Child components can
 * subscribe to UserDataChanged and RefreshParkMethod, and call ChangedState or
 * ChangeErrorModalVisiblity to re-render the layout.
 */
using AntDesign;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using System.Security.Claims;
using ZenreZo.Client.Authentication;
using ZenreZo.Client.Components;
using ZenreZo.Client.Pages.LoginLogout;
using ZenreZo.Client.Pages.TermsConditions;
using ZenreZo.Client.Resources;
using ZenreZo.Client.Resources.StaticKeys;
using ZenreZo.Client.Services;
using ZenreZo.Client.Services.AppApi;
using ZenreZo.Client.Services.AppApi.TermsApi;
using ZenreZo.Client.Services.MainAdminServices;
using ZenreZo.Client.Services.TalnorenApi;
using ZenreZo.Client.Utils;
using ZenreZo.Library.Enums;
using ZenreZo.Library.Models.ApiModels;
using ZenreZo.Library.Models.ApiModels.MainAdmin.AuthModels;
using ZenreZo.Library.Models.ApiModels.MainAdmin.Base;
using ZenreZo.Library.Models.ApiModels.Transactions;

namespace ZenreZo.Client
{
    [Authorize]
    public partial class MainLayout
    {
        [Inject] private TermsService termsService { get; set; } = null!;
        [Inject] private IAuthenticationService AUTHService { get; set; } = null!;
        [Inject] private AuthenticationStateProvider Authen { get; set; } = null!;
        [Inject] private CookieService cookies { get; set; } = null!;
        [Inject] private NavigationManager NavManager { get; set; } = null!;
        [Inject] private CurrentUserHelper currentUser { get; set; } = null!;

        [Inject] private NoticeHelper notice { get; set; } = null!;
        [Inject] private AppApiService apiService { get; set; } = null!;
        [Inject] private TalnorenApiService talnorenApi { get; set; } = null!;

        /// <summary>
        /// Filled by loadWalletData; isWalletLoading stays true until that load ends, whether it
        /// succeeds or fails.
        /// </summary>
        List<WalletModel> wallets = new();
        bool isWalletLoading = true;

        public LoginInfo loginInfo = new LoginInfo();
        bool _transactionVisible = false;

        /// <summary>
        /// Formatted with "#,##0", so a balance of 1234567 becomes "1,234,567" under a culture that
        /// uses commas as group separators, and a missing balance becomes "0".
        /// </summary>
        public string partnerBalance { get; set; } = "";
        public UserData userData = null!;
        bool isAuthorized;

        public event EventHandler? RefreshParkMethod;
        /// <summary>
        /// Static, so one timestamp is shared by every MainLayout instance in the app; MinValue
        /// makes the first freshness check treat the data as stale.
        /// </summary>
        private static DateTime userDataLoadedAt = DateTime.MinValue;
        protected override async Task OnInitializedAsync()
        {
            _loading = true;
            try
            {
                // Signed out, the sign-in loads the user: an anonymous load that ended after it
                // would leave the signed-in shell without the user.
                if (await AUTHService.IsAuthorized())
                    await LoadUserData(forceReload: false);
            }
            catch (Exception err)
            {
                // getSubDomain also writes the result to SentryLogger.domain as a side effect.
                if (getSubDomain() != "offer")
                {
                    notice.Error(err);
                    NavManager.NavigateTo("/login", forceLoad: false);
                }
            }
            finally
            {
                _loading = false;
                base.StateHasChanged();
            }
        }

        public Action? UserDataChanged;
        private bool _loading = false;
        private bool toogled = false;
        public bool ErrorModelVisiblity = false;

        public BaseErrorModel baseErrorModel = new ();

        private void Toogle()
        {
            // Flips the toggled flag and re-renders so the markup can react to the new value.
            toogled = !toogled;
            StateHasChanged();
        }


        public async Task LoadUserData(bool forceReload = false)
        {
            // Reloads when there is no user yet, when the last load is older than one minute, or
            // when forced; for example, data loaded at 10:00:00 is reused at 10:00:30 and reloaded
            // at 10:01:05.
            if ((userData == null || userDataLoadedAt.AddMinutes(1) < DateTime.Now) || forceReload == true)
                try
                {
                    var authState = await Authen.GetAuthenticationStateAsync();
                    Console.WriteLine($"authState : {authState.User?.Identity?.IsAuthenticated}");

                    // On the offer subdomain only the timestamp is refreshed and userData keeps
                    // its current value.
                    if (getSubDomain() != "offer")
                    {
                        var balance = await talnorenApi.PartnerBalance();
                        partnerBalance = (balance?.Data?.Balance ?? 0).ToString("#,##0");
                        var apiResp = await apiService.GetMe();

                        userData = apiResp.Data;
                    }
                    userDataLoadedAt = DateTime.Now;

                    // Subscribers are notified only after a load that completed without an
                    // exception.
                    if (UserDataChanged != null) UserDataChanged();

                    StateHasChanged();
                }
                catch (Exception err)
                {
                    notice.Error(err);
                }
            // Runs whether or not a reload happened, so the cookie is read only while no user name
            // is known.
            if (string.IsNullOrEmpty(loginInfo.UserName))
                loginInfo = await cookies.GetLoginInfo();
            StateHasChanged();
        }
        /// <summary>
        /// Ссылка ползователя подписания условий без авторизации
        /// </summary>
        /// <returns></returns>
        private bool fineOfferUrl()
        {
            if (getSubDomain() != "offer")
                return false;

            // The path is relative to the app base, e.g. "a/b/c" splits into 3 segments and
            // returns true, while "a/b" gives 2 and returns false.
            var url = NavManager.ToBaseRelativePath(NavManager.Uri);

            if (!url.Contains("/")) return false;

            if (url.Split("/").Count() == 3)
                return true;

            return false;
        }

        private string getSubDomain()
        {
            var url = NavManager.Uri.ToString();
            url = url.Replace("http://", "").Replace("https://", "");
            if (!string.IsNullOrWhiteSpace(url) && url.Contains("."))
            {
                url = url.Split('.')[0];
            }
            SentryLogger.domain = url;
            return url;
        }

        /// <summary>
        /// Показывает список транзакции кошелёка
        /// </summary>
        /// <param name="claims"></param>
        /// <returns></returns>
        private async Task openTalnorenTransaction(ClaimsPrincipal claims)
        {
            // Only admins open the modal; for other users nothing changes.
            if (await currentUser.IsContainsRole(RoleEnums.Admin))
            {
                _transactionVisible = true;
                wallets = new();
                isWalletLoading = true;
                // Started without awaiting, so the following StateHasChanged shows the modal in
                // its loading state at once while wallets load in the background.
                Task task = new Task(loadWalletData);
                task.Start();
                StateHasChanged();
            }
        }
        private async void loadWalletData()
        {
            try
            {
                var walletResp = await talnorenApi.Wallets();
                wallets = walletResp.Data ?? new();
            }
            catch (Exception err)
            {
                // A failed or timed-out request is shown, not thrown out of this detached task.
                await InvokeAsync(() => notice.Error(err));
            }
            isWalletLoading = false;
            // Runs off the component's dispatcher, so rendering is marshalled back through
            // InvokeAsync.
            InvokeAsync(StateHasChanged);
        }

        private void hideTransactionModal()
        {
            _transactionVisible = false;
            StateHasChanged();
        }

        /// <summary>
        /// True when any listed page appears in the user's AccessPages; an empty list or a missing
        /// user gives false.
        /// </summary>
        private bool isAccessSubMenu(List<string> pages)
        {
            if (userData == null)
                return false;

            foreach (var access in pages)
            {
                if (userData.AccessPages.Contains(access))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// True when page is in the list and none of the other listed pages is in AccessPages; with
        /// pages [A, B] and page A, access [A] or [] gives true, while access [B] gives false.
        /// </summary>
        private bool isOnlyThisPage(List<string> pages, string page)
        {
            if (userData == null)
                return false;

            if (!pages.Contains(page))
                return false;

            foreach (var access in pages)
            {
                if (access == page)
                    continue;

                if (userData.AccessPages.Contains(access))
                    return false;
            }
            return true;
        }

        public void ChangedState()
        {
            StateHasChanged();
        }

        public async Task Loading(bool state)
        {
            await Task.Delay(10);
            StateHasChanged();
        }

        public void ChangeErrorModalVisiblity(bool visiblity)
        {
            // Sets the flag the markup reads to show the error modal, then re-renders so the
            // change appears at once.
            ErrorModelVisiblity = visiblity;
            StateHasChanged();
        }

        private void refreshParkCalled()
        {
            // Raises the event with this layout as sender; when nothing is subscribed, the call
            // does nothing.
            if (RefreshParkMethod != null)
                RefreshParkMethod(this, EventArgs.Empty);
        }
    }


}
