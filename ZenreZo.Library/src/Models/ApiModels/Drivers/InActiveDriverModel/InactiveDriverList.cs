using System.Collections.Generic;

namespace ZenreZo.Library.Models.ApiModels.Drivers.InActiveDriverModel
{
    /// <summary>
    /// One page of inactive drivers with the filtered total and the employment counts.
    /// </summary>
    public class InactiveDriverList
    {
        public List<InactiveDriver> Drivers { get; set; } = new List<InactiveDriver>();
        public int Total { get; set; }
        public DriverEmploymentCount Employment { get; set; } = new DriverEmploymentCount();
    }
}
