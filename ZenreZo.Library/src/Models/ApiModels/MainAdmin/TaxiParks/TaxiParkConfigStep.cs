namespace ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks
{
    /// <summary>
    /// How far the setup of a park has got.
    /// </summary>
    public enum TaxiParkConfigStep
    {
        Normal,
        SettingDb,
        SettingService,
        Success
    }
}
