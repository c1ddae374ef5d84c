/*
 * Shapes one page of list results: total gives the overall count, and items holds the current page
 * of SelfData records. Each record carries a person, location codes, requested act type ids,
 * existing acts and a ClaimStatus.
 */
using System.Collections.Generic;

namespace ZenreZo.Library.Models.ApiModels.SelfEmployment
{
    public class CreateListResponse
    {
        public int total { get; set; }

        /// <summary>
        /// Starts empty, so a response with no items still gives a usable list.
        /// </summary>
        public List<SelfData> items { get; set; } = new();
    }

    public class SelfData
    {
        public string key { get; set; }
        public string personName { get; set; }
        public string pinfl { get; set; }
        public string phone { get; set; }
        public string source { get; set; }

        public int regionCode { get; set; }

        public int districtCode { get; set; }

        public int villageCode { get; set; }

        public string address { get; set; }
        public List<int> actTypes { get; set; }
        public List<Existact> existActs { get; set; }
        public string certificateCode { get; set; }
        public ClaimStatus status { get; set; }
        public DateTime? expireDate { get; set; }

        public DateTime? createDate { get; set; }

        public DateTime? finishDate { get; set; }
    }

    /// <summary>
    /// Has the same fields as SelfEmploymentActTypes but no empty-string defaults, so unset names
    /// stay null.
    /// </summary>
    public class Existact
    {
        public int id { get; set; }
        public string name { get; set; }
        public string nameRu { get; set; }
        public string fullName { get; set; }
        public string fullNameRu { get; set; }
    }
}
