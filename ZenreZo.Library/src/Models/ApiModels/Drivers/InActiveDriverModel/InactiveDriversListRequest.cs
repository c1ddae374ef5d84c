using System;
using ZenreZo.Library.Models.ApiModels.BaseModel;

namespace ZenreZo.Library.Models.ApiModels.Drivers.InActiveDriverModel
{
    /// <summary>
    /// Inactive driver filter: drivers with no activity since ActiveUntil.
    /// </summary>
    public class InactiveDriversListRequest : BaseListRequest
    {
        public bool? WithEmployment { get; set; }
        public bool WithCommitent { get; set; }
        public DateTime ActiveUntil { get; set; }
    }
}
