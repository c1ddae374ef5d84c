using System;

namespace ZenreZo.Library.Models.ApiModels.Fleets
{
    /// <summary>
    /// Fleet transaction. The snake_case names match the JSON field names.
    /// </summary>
    public class FleetTransaction
    {
        public DateTime EventDate { get; set; }
        public string category_name { get; set; } = "";
        public decimal amount { get; set; }
        public string description { get; set; } = "";
    }
}
