namespace ZenreZo.Library.Models.ApiModels.Config
{
    /// <summary>
    /// Self-employment settings of a partner.
    /// </summary>
    public class SelfEmpData
    {
        public string NotSelfEmployedWorkRuleId { get; set; } = "";
        public bool NotifyDriverWorkRuleChange { get; set; }
    }
}
