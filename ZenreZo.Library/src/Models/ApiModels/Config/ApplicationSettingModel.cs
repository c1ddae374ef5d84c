using ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks;

namespace ZenreZo.Library.Models.ApiModels.Config
{
    /// <summary>
    /// Settings of a park application.
    /// </summary>
    public class ApplicationSettingModel
    {
        public YandexConfig YandexConfig { get; set; } = new YandexConfig();
        public AppConfig Config { get; set; } = new AppConfig();
    }
}
