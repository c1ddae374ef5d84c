/*
 * One wallet entry: a date, a decimal amount and an optional note.
 */
namespace ZenreZo.Library.Models.ApiModels.Transactions
{
    public class WalletModel
    {
        public DateTime Date { get; set; }

        public decimal AmountValue { get; set; }

        public string? Note { get; set; }
    }
}
