using ZenreZo.Library.Models.ApiModels.BaseModel;

namespace ZenreZo.Library.Models.ApiModels.Drivers.ApiRequestModels
{
    /// <summary>
    /// Driver list filter. A null WithEmployment does not filter by self-employment.
    /// </summary>
    public class RequestDriverList : BaseListRequest
    {
        public bool? WithEmployment { get; set; }
        public bool WithCommitent { get; set; }
    }
}
