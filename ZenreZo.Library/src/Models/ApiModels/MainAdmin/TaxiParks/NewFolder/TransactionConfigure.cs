using ZenreZo.Library.Models.ApiModels.Config;

namespace ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks.NewFolder
{
    /// <summary>
    /// Transaction categories chosen for a park.
    /// </summary>
    public class TransactionConfigure
    {
        public string ParkName { get; set; } = "";
        public YandexConfig YandexConfig { get; set; } = new YandexConfig();
    }
}
