using System;
using ZenreZo.Library.Enums;

namespace ZenreZo.Library.Models.ApiModels.Drivers
{
    /// <summary>
    /// One transaction of a driver, with its receipt.
    /// </summary>
    public class TransactionInfo
    {
        public DateTime Date { get; set; }
        public decimal Amount { get; set; }
        public TransactionType Type { get; set; }
        public string Check { get; set; } = "";
        public string CheckUrl { get; set; } = "";
    }
}
