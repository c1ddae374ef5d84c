using AntDesign.TableModels;
using Microsoft.AspNetCore.Components;
using Newtonsoft.Json;
using ZenreZo.Client.Pages.BasePage;
using ZenreZo.Client.Services.AppApi.DriverApi;
using ZenreZo.Library.Models.ApiModels.Drivers;
using ZenreZo.Library.Models.ApiModels.Drivers.InActiveDriverModel;

namespace ZenreZo.Client.Pages.Drivers;

/// <summary>
/// The park's drivers with no activity since <see cref="ActiveUntil"/>; a row opens the status
/// changer, and closing it reloads the list.
/// </summary>
public partial class InActiveDriversListPage : BaseRazorComponent
{
    [Parameter] public DateTime ActiveUntil { get; set; }

    [Inject] private InactiveDriverService inactiveDriverService { get; set; }

    private List<InactiveDriver> driversList = new();
    private DriverEmploymentCount employmentCountData = new();
    private bool? withEmployment;
    private bool withCommitent;

    private InactiveDriver? selectedProfile;
    private bool changerVisible;

    protected override void OnInitialized()
    {
        _pageSize = 10;
        base.OnInitialized();
    }

    protected override async void LoadData()
    {
        try
        {
            _loading = true;
            StateHasChanged();
            // withEmployment is passed as it is: the service's default false means "not self-employed only".
            var response = await inactiveDriverService.Drivers(ActiveUntil, _pageSkip, _pageSize, searchTextValue, true, withEmployment, withCommitent);
            if (!response.IsSuccess)
            {
                Notice.Show(response.Message);
                return;
            }
            driversList = response.Data?.Drivers ?? new List<InactiveDriver>();
            employmentCountData = response.Data?.Employment ?? new DriverEmploymentCount();
            _total = response.Data?.Total ?? 0;
        }
        catch (Exception ex)
        {
            Notice.Error(ex);
        }
        finally
        {
            _loading = false;
            StateHasChanged();
        }
    }

    public void ActiveDateChanged(DateTime activeUntil)
    {
        ActiveUntil = activeUntil;
        ClearAndLoadData();
    }

    private void withSelfEmployment()
    {
        withEmployment = withEmployment == true ? null : true;
        ClearAndLoadData();
    }

    private void withOutSelfEmployment()
    {
        withEmployment = withEmployment == false ? null : false;
        ClearAndLoadData();
    }

    private void withSelfCommitment()
    {
        withCommitent = !withCommitent;
        ClearAndLoadData();
    }

    private void RowClicked(RowData<InactiveDriver> row)
    {
        // The changer edits the profile it is given: a copy keeps an unsaved edit off the list row.
        selectedProfile = JsonConvert.DeserializeObject<InactiveDriver>(JsonConvert.SerializeObject(row.Data));
        changerVisible = true;
    }

    private void OnClose(InactiveDriver driver)
    {
        changerVisible = false;
        LoadData();
    }
}
