/*
 * Address reference lists: regions, districts linked to a region through regionId, and villages
 * linked to a district through districtId, each with a name and a nameRu.
 */
using ZenreZo.Library.Models.ApiModels.SelectModels;


namespace ZenreZo.Library.Models.ApiModels.SelfEmployment.Addresses
{
    public class SelfEmploymentDistricts
    {
        public int id { get; set; }
        public int regionId { get; set; }
        public string name { get; set; } = "";
        /// <summary>
        /// Only districts carry nsCode; regions and villages have none.
        /// </summary>
        public int nsCode { get; set; }

        public string nameRu { get; set; } = "";

    }

    public class SelfEmploymentRegions
    {
        public int id { get; set; }
        public string name { get; set; } = "";
        public string nameRu { get; set; } = "";
    }

    public class SelfEmploymentVillages
    {
        public int id { get; set; }
        public int districtId { get; set; }
        public string name { get; set; } = "";
        public string nameRu { get; set; } = "";
    }
}
