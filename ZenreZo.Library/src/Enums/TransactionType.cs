namespace ZenreZo.Library.Enums
{
    /// <summary>
    /// Kind of a transaction.
    /// </summary>
    public enum TransactionType
    {
        Payment,
        ManualPayment,
        Charge,
        Charge_web,
        ReturedCharge,
        ByYandexCanceled,
        DepositCharge,
        Income
    }
}
