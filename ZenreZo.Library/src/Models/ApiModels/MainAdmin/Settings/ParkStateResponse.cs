using ZenreZo.Library.Models.ApiModels.Config;
using ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks;

namespace ZenreZo.Library.Models.ApiModels.MainAdmin.Settings
{
    /// <summary>
    /// Saved settings of a park and how far its setup has got.
    /// </summary>
    public class ParkStateResponse
    {
        public string Domain { get; set; } = "";
        public ApplicationSettingModel appSettings { get; set; } = new ApplicationSettingModel();
        public TaxiParkConfigStep ConfigStep { get; set; }
    }
}
