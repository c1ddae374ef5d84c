namespace ZenreZo.Library.Models.ApiModels.Drivers.SelfDriverModels
{
    /// <summary>
    /// Self-employment links created in the month of Date. isOnlySuccess keeps only registered ones.
    /// </summary>
    public class RequestSelfEmpCreatedDriverList : SelfCommitentPriceRequest
    {
        public bool isOnlySuccess { get; set; }
    }
}
