namespace ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks
{
    /// <summary>
    /// Has no members. It serves only as a cookie payload type.
    /// </summary>
    public class TaxiParkProfits
    {
    }
}
