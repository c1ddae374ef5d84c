using System.Collections.Generic;

namespace ZenreZo.Library.Models.ApiModels.Drivers
{
    /// <summary>
    /// One page of drivers with the filtered total and the employment counts.
    /// </summary>
    public class DriverPageInfo
    {
        public List<DriverInfoModel> Drivers { get; set; } = new List<DriverInfoModel>();
        public int Total { get; set; }
        public DriverEmploymentCount Employment { get; set; } = new DriverEmploymentCount();
    }
}
