namespace ZenreZo.Library.Models.ApiModels.Charges
{
    /// <summary>
    /// Invoice id of a started top-up.
    /// </summary>
    public class FillDepositResponse
    {
        public string Id { get; set; } = "";
    }
}
