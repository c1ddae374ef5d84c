namespace ZenreZo.Library.Models.ApiModels.Charges
{
    /// <summary>
    /// Confirms the top-up Id with the SMS code.
    /// </summary>
    public class FillDepositConfirmResponse
    {
        public string Confirm { get; set; } = "";
        public string Id { get; set; } = "";
    }
}
