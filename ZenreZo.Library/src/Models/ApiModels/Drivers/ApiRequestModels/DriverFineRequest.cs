namespace ZenreZo.Library.Models.ApiModels.Drivers.ApiRequestModels
{
    /// <summary>
    /// Sets the fine percent of a driver.
    /// </summary>
    public class DriverFineRequest
    {
        public string DriverId { get; set; } = "";
        public int FinePercent { get; set; }
    }
}
