using ZenreZo.Library.Enums;

namespace ZenreZo.Library.Models.ApiModels.Drivers.InActiveDriverModel
{
    /// <summary>
    /// Sets the state and comment of an inactive driver. Id is the driver's API id.
    /// </summary>
    public class ChangeDriverStateRequest
    {
        public string Id { get; set; } = "";
        public YandexDriverStatus Status { get; set; }
        public string Comment { get; set; } = "";
    }
}
