/*
 * Code-behind for a component that holds a parent-supplied search slot and toggles a taxi park
 * dialog in either add or edit mode. The parent calls Update to open the dialog for an existing
 * park, and dialog results flow back to the parent through PassNewTaxiPark.
 */
using AntDesign;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks;
using ZenreZo.Client.Pages.MainAdminPages.ParksListPage.Components.AddNewPark;
using ZenreZo.Client.Services;

namespace ZenreZo.Client.Pages.MainAdminPages.ParksListPage.Components
{
    public partial class TopActions
    {
        [Inject] private NavigationManager navManager { get; set; } = null;

        /// <summary>
        /// Content supplied by the parent as a render fragment rather than built here.
        /// </summary>
        [Parameter] public RenderFragment MySearchInput { get; set; }

        [Parameter] public bool isSuperAdmin { get; set; } = false;

        [Parameter] public EventCallback<(Guid parkId, bool deleteState)> PassNewTaxiPark { get; set; }

        private bool _addTaxiParkVisibility = false;
        /// <summary>
        /// True only after Update; AddTaxiParkChange resets it, so opening or closing by that path
        /// returns to add mode.
        /// </summary>
        private bool _isUpdating = false;
        private _TelegramSendMessage telegramSendMessage = new();

        private GetTaxiParkItem TaxiPark = new GetTaxiParkItem();


        #region Methods
        private void SendMessageToAll()
        {
            try { telegramSendMessage.ModelVisiblity(visibility: true, true); }
            catch (Exception ex) { SentryLogger.Error(ex, "DriverInfoPage.ActiveDateChanged"); }
        }
        private void AddTaxiParkChange(bool visibility)
        {
            _isUpdating = false;
            // A fresh item is assigned so fields left from a previous edit don't prefill the add
            // form.
            TaxiPark = new GetTaxiParkItem();
            _addTaxiParkVisibility = visibility;
            StateHasChanged();
        }


        private void GetNewTaxiPark((Guid parkId, bool deleteState) data)
        {
            // The callback is fired without awaiting, so this handler returns before the parent
            // finishes handling the (parkId, deleteState) pair.
            PassNewTaxiPark.InvokeAsync(data);
        }

        public void Update(GetTaxiParkItem taxiParkModel)
        {
            _isUpdating = true;
            _addTaxiParkVisibility = true;
            TaxiPark = taxiParkModel;
            StateHasChanged();
        }
        #endregion
    }
}
