using System;

namespace ZenreZo.Library.Models.ApiModels.Drivers
{
    /// <summary>
    /// Driver balance over the period from DateFrom to DateTo.
    /// </summary>
    public class BalanceInfo
    {
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
        public decimal Balance { get; set; }
        public decimal Access { get; set; }
        public decimal Filled { get; set; }
        public decimal Charged { get; set; }
    }
}
