namespace ZenreZo.Library.Models.ApiModels.Drivers.SelfDriverModels
{
    /// <summary>
    /// Driver counts by self-employment and commission-agent state.
    /// </summary>
    public class EmploymentCountData
    {
        public int Employment { get; set; }
        public int NotEmploymentCancel { get; set; }
        public int NotEmploymentNone { get; set; }
        public int Commitent { get; set; }
        public int NotCommitent { get; set; }
    }
}
