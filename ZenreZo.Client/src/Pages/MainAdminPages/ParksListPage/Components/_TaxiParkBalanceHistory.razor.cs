/*
 * Code-behind for a modal listing one taxi park's balance history. GetBalance opens the modal in a
 * loading state, fetches history by park id through TaxiParkService, then stores the park name as
 * title and clears loading. On failure it clears loading and reports through the cascaded
 * MainLayout. ToogleBalance tracks the one expanded entry, and HandleOk hides the modal.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using ZenreZo.Client.Utils.MainAdmin;
using ZenreZo.Client.Services.MainAdminServices.ApiServices;
using ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks;
using ZenreZo.Client.Services;

namespace ZenreZo.Client.Pages.MainAdminPages.ParksListPage.Components
{
    public partial class _TaxiParkBalanceHistory
    {
        [CascadingParameter] public MainLayout MainLayout { get; set; }
        [Inject] TaxiParkService taxiParkService { get; set; }
        public bool Visible { get; set; } = false;
        public string Title = string.Empty;
        /// <summary>
        /// Set in GetBalance from the first entry's added_on, DateTime.Now when the service returns
        /// null, and null for an empty list.
        /// </summary>
        DateTime? previousDate = null;
        public List<TalnoRenWalletHistory> Balance { get; set; } = new();
        /// <summary>
        /// Id of the single expanded entry; a null id is stored as an empty string.
        /// </summary>
        private string openedBalanceId = string.Empty;
        public bool loading = false;
        private bool isOpen = false;
        /// <summary>
        /// Set on the first toggle and never reset in these methods.
        /// </summary>
        bool _isBeforeOpened;

        #region Methods

        private void HandleOk()
        {
            Visible = false;
            StateHasChanged();
        }

        private void ToogleBalance(string balanceId, bool isOpen)
        {
            _isBeforeOpened = true;
            this.openedBalanceId = balanceId ?? "";
            this.isOpen = isOpen;
            StateHasChanged();
        }


        public async Task GetBalance(GetTaxiParkItem taxiParkModel)
        {
            try
            {
                Visible = true;
                loading = true;
                // Rendering before the await shows the modal and its loading state while the
                // request is pending.
                StateHasChanged();

                Balance = await taxiParkService.GetBalanceHistory(taxiParkModel.Id);
                previousDate = Balance == null ? DateTime.Now : Balance.FirstOrDefault()?.added_on;
                // Title changes only after a successful fetch, so the previous park's name stays
                // while loading.
                Title = taxiParkModel.Name;
                loading = false;
                StateHasChanged();
            }
            catch (Exception ex)
            {
                // Loading is cleared so a failed request doesn't leave the modal stuck loading;
                // Visible stays true and Balance keeps its earlier value.
                loading = false;
                StateHasChanged();

                ErrorModelGenerator.GenerateError(MainLayout, ex);
            }
        }

        #endregion
    }
}
