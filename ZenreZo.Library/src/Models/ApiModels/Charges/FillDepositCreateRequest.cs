using System;

namespace ZenreZo.Library.Models.ApiModels.Charges
{
    /// <summary>
    /// Starts a deposit top-up from a card. Amount is whole units.
    /// </summary>
    public class FillDepositCreateRequest
    {
        public string CardNumber { get; set; } = "";
        public DateTime ExpireDate { get; set; }
        public int Amount { get; set; }
        public string Token { get; set; } = "";
    }
}
