/*
 * Extends BaseListRequest with one flag, withPinfls, for driver list queries.
 */
using ZenreZo.Library.Enums;
using ZenreZo.Library.Models.ApiModels.BaseModel;

namespace ZenreZo.Library.Models.ApiModels.Pinfls
{
    public class GetDriversPinflRequest : BaseListRequest
    {
        public bool withPinfls { get; set; }
    }
}
