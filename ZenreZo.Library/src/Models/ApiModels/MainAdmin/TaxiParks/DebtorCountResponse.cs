/*
 * Counts of parks by debt status together with the summed debt, plus a formatted sum.
 */
namespace ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks
{
    public class DebtorCountResponse
    {
        public DebtorCountResponse()
        {
        }

        public DebtorCountResponse(int total, int debtor, int creditor, decimal debtSum)
        {
            Total = total;
            Debtor = debtor;
            Creditor = creditor;
            DebtSum = debtSum;
        }

        public int Total { get; set; }
        public int Debtor { get; set; }
        public int Creditor { get; set; }
        public decimal DebtSum { get; set; }
        /// <summary>
        /// Formats DebtSum with grouping and no decimals, so 1234567.6 shows as 1,234,568 under a
        /// culture that groups with commas.
        /// </summary>
        public string DebtSumToDisplay { get { return $"{DebtSum:N0}"; } }
    }

}
