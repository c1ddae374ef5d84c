using System.ComponentModel;

namespace ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks
{
    /// <summary>
    /// Park state filter. The descriptions are the tab labels.
    /// </summary>
    public enum TaxiParkStatus
    {
        [Description("Все")]
        All,
        [Description("Активные")]
        Active,
        [Description("Неактивные")]
        InActive
    }
}
