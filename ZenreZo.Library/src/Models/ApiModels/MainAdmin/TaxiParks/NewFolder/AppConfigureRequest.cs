namespace ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks.NewFolder
{
    /// <summary>
    /// The service settings of a park (wizard step 2).
    /// </summary>
    public class AppConfigureRequest
    {
        public string ParkName { get; set; } = "";
        public AppConfig Config { get; set; } = new AppConfig();
    }
}
