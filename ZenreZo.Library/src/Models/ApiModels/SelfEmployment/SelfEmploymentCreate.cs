/*
 * Request body for creating a self-employment claim: person data, source, callback link, location
 * ids and chosen act types. Strings default to empty, while actTypes stays null until it is
 * assigned.
 */
namespace ZenreZo.Library.Models.ApiModels.SelfEmployment
{
    public class SelfEmploymentCreate
    {
        public string pinfl { get; set; } = "";
        public string phone { get; set; } = "";
        public string name { get; set; } = "";
        public string from { get; set; } = "";
        public string callBackLink { get; set; } = "";
        public int regionId { get; set; }
        public int districtId { get; set; }
        public int villageId { get; set; }
        public int[] actTypes { get; set; }
    }
}
