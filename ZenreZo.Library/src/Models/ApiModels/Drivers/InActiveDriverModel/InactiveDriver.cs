using System;
using ZenreZo.Library.Enums;

namespace ZenreZo.Library.Models.ApiModels.Drivers.InActiveDriverModel
{
    /// <summary>
    /// Driver with no recent activity, with the state and comment set by the partner.
    /// </summary>
    public class InactiveDriver
    {
        public string DriverApiId { get; set; } = "";
        public string Name { get; set; } = "";
        public string CarNumber { get; set; } = "";
        public string PhoneNumber { get; set; } = "";
        public DateTime? LastTransactionDate { get; set; }
        public decimal Balance { get; set; }
        public SelfEmploymentStep SelfEmployment { get; set; }
        public bool IsCommitent { get; set; }
        public YandexDriverStatus Status { get; set; }
        public string Comment { get; set; } = "";
    }
}
