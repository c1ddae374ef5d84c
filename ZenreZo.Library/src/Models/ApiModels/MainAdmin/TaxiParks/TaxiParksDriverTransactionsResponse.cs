namespace ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks
{
    /// <summary>
    /// Fill and charge totals of a park's drivers for a period.
    /// </summary>
    public class TaxiParksDriverTransactionsResponse : MonthlyTransactionSummary
    {
    }
}
