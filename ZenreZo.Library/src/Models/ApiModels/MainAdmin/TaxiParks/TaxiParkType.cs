namespace ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks
{
    /// <summary>
    /// Kind of a park.
    /// </summary>
    public enum TaxiParkType
    {
        None,
        Taxi,
        Delivery,
        Velnotix
    }
}
