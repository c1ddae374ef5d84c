namespace ZenreZo.Library.Models.ApiModels.Drivers.ExceptionalDrivers
{
    /// <summary>
    /// Driver with own work rules for self-employment changes. IgnoreWorkRule leaves the work rule
    /// untouched.
    /// </summary>
    public class ExceptionalDriverModel
    {
        public string DriverId { get; set; } = "";
        public string FullName { get; set; } = "";
        public string CarNumber { get; set; } = "";
        public string Phone { get; set; } = "";
        public string Pinfl { get; set; } = "";
        public string Comment { get; set; } = "";
        public string CancelWorkRuleId { get; set; } = "";
        public string RegisterWorkRuleId { get; set; } = "";
        public bool IgnoreWorkRule { get; set; }
    }
}
