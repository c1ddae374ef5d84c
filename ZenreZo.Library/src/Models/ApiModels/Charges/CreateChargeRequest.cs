using System;

namespace ZenreZo.Library.Models.ApiModels.Charges
{
    /// <summary>
    /// Payout from a driver's balance to a card. Amount is whole units.
    /// </summary>
    public class CreateChargeRequest
    {
        public int Amount { get; set; }
        public string CardNumber { get; set; } = "";
        public DateTime CardValidate { get; set; }
        public string CarNumber { get; set; } = "";
        public string DriverId { get; set; } = "";
        public string DriverName { get; set; } = "";
        public int UserId { get; set; }
    }
}
