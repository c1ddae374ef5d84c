namespace ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks.NewFolder
{
    /// <summary>
    /// Has no members. It serves only as a request type.
    /// </summary>
    public class AppConfigureRequest
    {
    }
}
