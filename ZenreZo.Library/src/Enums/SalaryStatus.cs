using System.ComponentModel;

namespace ZenreZo.Library.Enums
{
    /// <summary>
    /// State of a salary payout. All is 0 and means no status filter.
    /// </summary>
    public enum SalaryStatus
    {
        [Description("Все")]
        All = 0,
        [Description("Ожидание")]
        Wait,
        [Description("Отправлен")]
        Success,
        [Description("Ошибка")]
        Error,
        [Description("Отменен")]
        Cancel
    }
}
