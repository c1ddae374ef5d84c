using ZenreZo.Library.Models.ApiModels.BaseModel;

namespace ZenreZo.Library.Models.ApiModels.Drivers.SelfDriverModels
{
    /// <summary>
    /// Self-employment driver list filter. A null flag does not filter.
    /// </summary>
    public class RequestSelfDriverList : BaseListRequest
    {
        public bool? WithEmployment { get; set; }
        public bool? WithCommitent { get; set; }
    }
}
