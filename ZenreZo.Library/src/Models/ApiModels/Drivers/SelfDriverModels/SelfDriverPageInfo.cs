using System.Collections.Generic;

namespace ZenreZo.Library.Models.ApiModels.Drivers.SelfDriverModels
{
    /// <summary>
    /// One page of drivers with the filtered total.
    /// </summary>
    public class SelfDriverPageInfo
    {
        public List<DriverInfoModel> Drivers { get; set; } = new List<DriverInfoModel>();
        public int Total { get; set; }
    }
}
