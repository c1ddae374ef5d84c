using System;
using System.ComponentModel;
using System.Reflection;

namespace ZenreZo.Library.Helpers
{
    /// <summary>
    /// Enum helpers.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// Returns the [Description] text of the value, or its name when it has none.
        /// </summary>
        public static string ToDescription(this Enum value)
        {
            FieldInfo? field = value.GetType().GetField(value.ToString());
            DescriptionAttribute? attribute = field?.GetCustomAttribute<DescriptionAttribute>(false);
            return attribute?.Description ?? value.ToString();
        }
    }
}
