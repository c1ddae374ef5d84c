using System;
using ZenreZo.Library.Enums;

namespace ZenreZo.Library.Models.ApiModels.Drivers.SelfDriverModels
{
    /// <summary>
    /// Driver active in the month, with the self-employment and commission-agent state.
    /// </summary>
    public class ActiveCommitent
    {
        public string Name { get; set; } = "";
        public SelfEmploymentStep SelfEmployment { get; set; }
        public bool IsCommitent { get; set; }
        public string CarNumber { get; set; } = "";
        public string Pinfl { get; set; } = "";
        public string Phone { get; set; } = "";
        public DateTime? FirstOrderDate { get; set; }
        public DateTime? CommitentDate { get; set; }
    }
}
