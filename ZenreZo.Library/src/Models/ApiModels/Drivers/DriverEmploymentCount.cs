namespace ZenreZo.Library.Models.ApiModels.Drivers
{
    /// <summary>
    /// Self-employed, not self-employed and commission-agent driver counts.
    /// </summary>
    public class DriverEmploymentCount
    {
        public int EmploymentCount { get; set; }
        public int NoEmploymentCount { get; set; }
        public int CommitentCount { get; set; }
    }
}
