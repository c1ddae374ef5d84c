namespace ZenreZo.Library.ServiceModels.SelfEmploymentCommitent
{
    /// <summary>
    /// Registered activity of a person. IsCancled marks a cancelled registration.
    /// </summary>
    public class PersonActivityResponse
    {
        public int Code { get; set; }
        public string Activity { get; set; } = "";
        public DateTime? RegestrationDate { get; set; }
        public bool IsCancled { get; set; }
    }
}
