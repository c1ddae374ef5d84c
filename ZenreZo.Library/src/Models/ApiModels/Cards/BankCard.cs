using System;

namespace ZenreZo.Library.Models.ApiModels.Cards
{
    /// <summary>
    /// Saved bank card of a driver.
    /// </summary>
    public class BankCard
    {
        public int Id { get; set; }
        public string Number { get; set; } = "";
        public DateTime? ExpireDate { get; set; }
    }
}
