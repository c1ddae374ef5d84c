/*
 * Groups one driver's contact and car details with a balance and two lists. Both lists start
 * empty, so a list absent from the data stays empty rather than null, and DriverId alone may be
 * null.
 */
using System.Collections.Generic;

namespace ZenreZo.Library.Models.ApiModels.Drivers
{
    /// <summary>
    /// One driver with the transactions and balance periods.
    /// </summary>
    public class DriverDetailInfoModel
    {
        public string? DriverId { get; set; }
        public List<TransactionInfo> Transactions { get; set; } = new List<TransactionInfo>();
        public List<BalanceInfo> BalanceInfos { get; set; } = new List<BalanceInfo>();
        public string Name { get; set; } = "";
        public string Phone { get; set; } = "";
        public string CarNumber { get; set; } = "";
        public decimal Balance { get; set; }
    }
}
