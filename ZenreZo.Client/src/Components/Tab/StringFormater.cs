/*
 * Static display helpers that turn a tab value into a label, preferring an enum's Description
 * attribute. They also format a date, a phone or a money value as text, each giving a fallback
 * text when the value is null.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace ZenreZo.Client.Components.Tab;

public static class StringFormater
{
    public static string GetTabDescription(object Tab)
    {
        if (Tab is Enum)
        {
            // Looks up the enum field named by the value's text. A combined flags value or an
            // undefined number has no such field, so it falls through to ToString.
            FieldInfo field = Tab.GetType().GetField(Tab.ToString());
            if (field != null)
            {
                DescriptionAttribute[] descriptions = field.GetCustomAttributes(typeof(DescriptionAttribute), inherit: false) as DescriptionAttribute[];
                if (descriptions != null && descriptions.Length != 0)
                {
                    return descriptions[0].Description;
                }
            }
        }
        // A null Tab returns the fixed text "Unkown".
        return Tab?.ToString() ?? "Unkown";
    }

    public static string GetDate(DateTime? date)
    {
        if (date.HasValue)
        {
            // Each of day, month, hour and minute is padded to two digits and the year to four,
            // using the 24-hour clock, while a null date gives "---".
            return ((DateTime)date).ToString("dd.MM.yyyy / HH:mm");
        }
        return "---";
    }

    public static string GetPhone(string phone)
    {
        return phone?.ToString() ?? "---";
    }

    public static string GetMoney(object money)
    {
        return money?.ToString() ?? "---";
    }
}
