/*
 * Receives a driver profile, bank cards and a style string from its parent, and copies the
 * driver's id through the injected copy service when the parent enables copying.
 */
using Microsoft.AspNetCore.Components;
using ZenreZo.Client.Services;
using ZenreZo.Library.Models.ApiModels.Cards;
using ZenreZo.Library.Models.ApiModels.Fleets;

namespace ZenreZo.Client.Pages.Setting.Companents;

public partial class ContactsProfileInfo
{
    [Inject] CopyService copyService { get; set; }
    [Parameter]
    public DriverInfo selectedProfile {get;set;}= new DriverInfo();

    [Parameter]
    public List<BankCard> cards { get; set; } = new List<BankCard>();
    [Parameter]
    public string PcMainStyle { get; set; }= "";
    [Parameter]
    public bool AllowCopy { get; set; }

    private async Task CopyDriverId()
    {
        // AllowCopy defaults to false, so copying does nothing unless the parent sets it.
        if(AllowCopy)
        {
           await copyService.Copy(selectedProfile.DriverId,"");
        }
    }
}
