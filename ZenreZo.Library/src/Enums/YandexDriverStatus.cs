using System.ComponentModel;

namespace ZenreZo.Library.Enums
{
    /// <summary>
    /// State of an inactive driver.
    /// </summary>
    public enum YandexDriverStatus
    {
        [Description("Предупреждение")]
        WARNINGS,
        [Description("Открыт")]
        OPEN,
        [Description("Отклонен")]
        REJECTED
    }
}
