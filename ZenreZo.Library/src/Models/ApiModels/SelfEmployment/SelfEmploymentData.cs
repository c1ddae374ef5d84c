/*
 * Groups three location codes, region, district and village, as plain integers.
 */
namespace ZenreZo.Library.Models.ApiModels.SelfEmployment
{
    public class SelfEmploymentData
    {
        public int RegionCode { get; set; }

        public int DistrictCode { get; set; }

        public int VillageCode { get; set; }
    }
}
