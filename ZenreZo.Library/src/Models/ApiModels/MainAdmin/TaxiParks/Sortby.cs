namespace ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks
{
    /// <summary>
    /// Sort order of the park list. Has no members.
    /// </summary>
    public enum Sortby
    {
    }
}
