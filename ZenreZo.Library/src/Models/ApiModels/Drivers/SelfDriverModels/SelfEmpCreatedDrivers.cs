using System;
using System.Collections.Generic;
using ZenreZo.Library.Models.ApiModels.SelfEmployment;

namespace ZenreZo.Library.Models.ApiModels.Drivers.SelfDriverModels
{
    /// <summary>
    /// Driver for whom a self-employment link was created, with the claim state.
    /// </summary>
    public class SelfEmpCreatedDrivers
    {
        public string Name { get; set; } = "";
        public ClaimStatus status { get; set; }
        public bool IsCommitent { get; set; }
        public string CarNumber { get; set; } = "";
        public string Pinfl { get; set; } = "";
        public string Phone { get; set; } = "";
        public DateTime? CreateDate { get; set; }
        public DateTime? ExpireDate { get; set; }
        public DateTime? FinishDate { get; set; }
    }

    /// <summary>
    /// One page of created links. Total counts all matches.
    /// </summary>
    public class SelfEmpCreatedDriversInfo
    {
        public List<SelfEmpCreatedDrivers> SelfEmpDrivers { get; set; } = new List<SelfEmpCreatedDrivers>();
        public int? Total { get; set; }
    }
}
