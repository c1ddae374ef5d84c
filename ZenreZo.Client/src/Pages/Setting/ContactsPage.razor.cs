/*
 * Driver contacts page: a text search lists driver profiles from the fleet API, and picking one
 * loads that driver's bank cards and contacts and fills the editable PINFL field. Every later
 * action (updating a contact, adding or changing the PINFL, refreshing the SMS limit) uses the
 * selected profile's DriverId, so a profile has to be selected first. Each outcome shows either a
 * short success message or the server's message on failure.
 */
using AntDesign;
using Microsoft.AspNetCore.Components;
using ZenreZo.Client.Pages.BasePage;
using ZenreZo.Client.Services.AppApi.DriverApi;
using ZenreZo.Client.Services.FleetApi;
using ZenreZo.Library.Models.ApiModels.Cards;
using ZenreZo.Library.Models.ApiModels.Contacts;
using ZenreZo.Library.Models.ApiModels.Fleets;

namespace ZenreZo.Client.Pages.Setting;

/// <summary>
/// Search a driver, pick one: the profile with its cards, the PINFL, the SMS limit and the
/// driver's contacts.
/// </summary>
public partial class ContactsPage : BaseRazorComponent
{
    [Inject] private FleetApiService fleetApi { get; set; }
    [Inject] private CardApiService cardApi { get; set; }
    [Inject] private ContactApiService contactApi { get; set; }
    [Inject] private MessageService _message { get; set; }

    string searchText = "";
    List<DriverInfo> driver_profiles = new List<DriverInfo>();
    DriverInfo selectedProfile;
    List<BankCard> cards = new List<BankCard>();
    List<ContactList> contacts = new List<ContactList>();
    bool contactsLoading = false;
    string pinfl = "";

    /// <summary>
    /// An empty query clears the list without calling the fleet API.
    /// </summary>
    private async Task onSearch()
    {
        if (string.IsNullOrEmpty(searchText))
        {
            driver_profiles = new List<DriverInfo>();
            return;
        }
        var data = await fleetApi.Drivers(searchText);
        // A missing data list becomes an empty one, so the list never binds to null.
        driver_profiles = data.Data ?? new List<DriverInfo>();
    }

    private async Task selectDriver(DriverInfo profile)
    {
        selectedProfile = profile;
        pinfl = profile.Pinfl;
        // Contacts are cleared before the cards load, so the previous driver's contacts are never
        // shown beside the new profile.
        contacts = new List<ContactList>();
        var data = await cardApi.List(profile.DriverId);
        cards = data.Data ?? new List<BankCard>();
        await LoadContacts();
    }

    private async Task LoadContacts()
    {
        contactsLoading = true;
        // Renders once before the request, so the loading state shows while the page waits.
        StateHasChanged();
        var result = await contactApi.List(selectedProfile.DriverId);
        if (!result.IsSuccess)
            Notice.Show(result.Message);
        // A failed answer still replaces the list, with an empty one when no data came back.
        contacts = result.Data ?? new List<ContactList>();
        contactsLoading = false;
    }

    private async Task UpdateContact(ContactList contact)
    {
        var result = await contactApi.Update(new UpdateRequest { DriverId = contact.DriverId, Phone = contact.Phone });
        if (result.IsSuccess)
            _message.Success("Изменение успешно сохранено");
        else
            Notice.Show(result.Message);
        // The list is read again after either outcome, so it shows what the server holds.
        await LoadContacts();
    }

    private async Task AddPinfl()
    {
        // The PINFL is sent with its outer spaces trimmed.
        ShowPinflResult(await contactApi.AddPinfl(selectedProfile.DriverId, pinfl?.Trim()));
    }

    private async Task ChangePinfl()
    {
        ShowPinflResult(await contactApi.ChangePinfl(selectedProfile.DriverId, pinfl?.Trim()));
    }

    private void ShowPinflResult(Library.Models.ApiModels.BaseModel.BaseResponse<bool> result)
    {
        if (result.IsSuccess)
        {
            // The profile keeps the trimmed value, the same value that was sent.
            selectedProfile.Pinfl = pinfl.Trim();
            _message.Success("ПИНФЛ сохранён");
        }
        else
        {
            Notice.Show(result.Message);
        }
    }

    private async Task RefreshSMSLimit()
    {
        var result = await contactApi.RefreshSMSLimit(selectedProfile.DriverId);
        if (result.IsSuccess)
            _message.Success("Лимит SMS обновлён");
        else
            Notice.Show(result.Message);
    }
}
