namespace ZenreZo.Library.Models.ApiModels.Drivers.ApiRequestModels
{
    /// <summary>
    /// Locks or unlocks charges for a driver.
    /// </summary>
    public class DriverLockRequest
    {
        public string DriverId { get; set; } = "";
        public bool IsChargeLocked { get; set; }
    }
}
