/*
 * Defines a filtered, paged transaction list query and its result. The result pairs counts and
 * per-side sums for payments, charges and commission with one page of items, and each
 * TransactionListItem derives a commission-direction flag and a checkout link from its own fields.
 */
using ZenreZo.Library.Enums;

namespace ZenreZo.Library.Models.ApiModels.Transactions
{
    public class TransactionListApiRequest
    {
        public DateTime DtFrom { get; set; }

        public DateTime DtTo { get; set; }

        public string? Search { get; set; }

        public TransactionType? Type { get; set; }

        public List<TransactionStatus> Statuses { get; set; } = new();

        public int Skip { get; set; }
        public int Take { get; set; }
    }

    public class TransactionListResult
    {
        public int Total { get; set; }

        public int ChargeCount { get; set; }

        public int PaymentCount { get; set; }

        public decimal TalnorenPayments { get; set; }

        public decimal TalnorenCharges { get; set; }

        public decimal YandexPayments { get; set; }

        public decimal YandexCharges { get; set; }

        public decimal CommitionCharges { get; set; }

        public decimal CommitionPayments { get; set; }



        public List<TransactionListItem> Items { get; set; } = new();
    }

    public class TransactionListItem
    {
        public int Id { get; set; }

        public DateTime Date { get; set; }

        public int Number { get; set; }

        public string Name { get; set; } = "";

        public string? DriverId { get; set; } = "";

        public string? CarNumber { get; set; } = "";

        public decimal YandexAmount { get; set; }

        public decimal TalnorenAmount { get; set; }

        public TransactionType Type { get; set; }

        public decimal Commission { get; set; }

        public string? CommissionType { get; set; }

        /// <summary>
        /// True only for the exact text "up"; null, other text or other casing gives false.
        /// </summary>
        public bool IsCommissionUp => CommissionType is "up";

        public string? InvoiceId { get; set; }

        /// <summary>
        /// Inserts "credit/" before "check/" only for the Charge and Charge_web types, then appends
        /// the invoice id; a null InvoiceId joins as empty text, so the path then ends in "check/".
        /// </summary>
        public string InvoiceUrl => "https://checkout.talnoren.uz/"+ (Type is TransactionType.Charge or TransactionType.Charge_web ? "credit/" : "") + "check/" + InvoiceId;

        public bool IsCanceled { get; set; }
    }
}
