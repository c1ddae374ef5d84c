/*
 * The Description attributes hold Russian labels for display. The members take the values 0 to 4
 * in declaration order.
 */
using System.ComponentModel;

namespace ZenreZo.Library.Enums
{
    /// <summary>
    /// State of a bank transfer.
    /// </summary>
    public enum BankTransactionStatus
    {
        [Description("Новый")]
        New,
        [Description("В обработке")]
        Processing,
        [Description("Успешно")]
        Success,
        [Description("Не выполнен")]
        Failed,
        [Description("Ошибка")]
        Error
    }
}
