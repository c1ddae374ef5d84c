/*
 * Outcomes a transaction can end in; ToDescription turns each into its Russian display label.
 */
using System.ComponentModel;

namespace ZenreZo.Library.Enums
{
    /// <summary>
    /// Outcome of a transaction.
    /// </summary>
    public enum TransactionStatus
    {
        [Description("Успешно")]
        Succese,
        [Description("Отменено")]
        Canceled,
        [Description("Возврат")]
        ReturnCharge
    }
}
