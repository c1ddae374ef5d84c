using System;
using ZenreZo.Library.Models.ApiModels.BaseModel;

namespace ZenreZo.Library.Models.ApiModels.Drivers.SelfDriverModels
{
    /// <summary>
    /// List request for the month of Date.
    /// </summary>
    public class SelfCommitentPriceRequest : BaseListRequest
    {
        public DateTime Date { get; set; }
    }
}
