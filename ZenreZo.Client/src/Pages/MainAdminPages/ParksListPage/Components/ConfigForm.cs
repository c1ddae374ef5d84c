using Microsoft.AspNetCore.Components;

namespace ZenreZo.Client.Pages.MainAdminPages.ParksListPage.Components;

/// <summary>
/// The settings form of the unhosted _AddTaxiPark; Step2AddPark is the form the wizard shows.
/// </summary>
public class ConfigForm : ComponentBase
{
    public void OnSubmit()
    {
    }
}
