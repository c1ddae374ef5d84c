/*
 * Holds one row of the partner driver list: identity, contact and car fields, the balance, both
 * fine percentages, and flags for the charge lock and commitent status. The strings default to
 * empty, and LastTransactionDate is null when no date is given.
 */
using System;

namespace ZenreZo.Library.Models.ApiModels.Drivers
{
    /// <summary>
    /// Driver row of the partner's driver list. A null SelfEmployment means the status is unknown.
    /// </summary>
    public class DriverInfoModel
    {
        public int Id { get; set; }
        public int Number { get; set; }
        public string DriverId { get; set; } = "";
        public string ApiId { get; set; } = "";
        public string Name { get; set; } = "";
        public string Phone { get; set; } = "";
        public string CarNumber { get; set; } = "";
        public string CarModel { get; set; } = "";
        public string Pinfl { get; set; } = "";
        public DateTime? LastTransactionDate { get; set; }
        public decimal Balance { get; set; }
        public int FinePercent { get; set; }
        public int OldFinePercent { get; set; }
        public bool IsChargeLocked { get; set; }
        public bool? SelfEmployment { get; set; }
        public bool IsCommitent { get; set; }
    }
}
