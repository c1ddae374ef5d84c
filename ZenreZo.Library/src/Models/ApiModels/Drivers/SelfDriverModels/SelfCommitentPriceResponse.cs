namespace ZenreZo.Library.Models.ApiModels.Drivers.SelfDriverModels
{
    /// <summary>
    /// Counts and sums billed for self-employed and commission-agent drivers. ErrorMessage is set
    /// when they could not be computed.
    /// </summary>
    public class SelfCommitentPriceResponse
    {
        public int SelfCount { get; set; }
        public int SelfSum { get; set; }
        public int CommitentCount { get; set; }
        public int CommitentSum { get; set; }
        public int totalSum { get; set; }
        public string ErrorMessage { get; set; } = "";
    }
}
