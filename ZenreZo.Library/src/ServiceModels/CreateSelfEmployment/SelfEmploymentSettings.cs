/*
 * Settings for creating self-employment claims: a company tin, location codes, a sub-company list
 * and a switch that allows commitent creation.
 */
namespace ZenreZo.Library.ServiceModels.CreateSelfEmployment
{
    public class SelfEmploymentSettings
    {
        public string Tin { get; set; } = "";

        public int RegionCode { get; set; }

        public int DistrictCode { get; set; }

        public int VillageCode { get; set; }

        public List<string> SubCompanies { get; set; } = new List<string>();

        public bool IsCreateCommitentAccess { get; set; }
    }
}
