/*
 * Reads an enum value back from the text it was saved as (state files, download progress, the
 * Parse user). Usable as EnumEx.GetValueFromDescription<T>(text) or text.GetValueFromDescription<T>().
 */
using System;
using System.ComponentModel;
using System.Reflection;

public static class EnumEx
{
    /// <summary>
    /// The value whose [Description] equals the text, or, for a value without one, whose name
    /// equals it. Text that names no value (empty, null, unknown) gives default(T).
    /// </summary>
    public static T GetValueFromDescription<T>(this string description) where T : struct
    {
        foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
        {
            DescriptionAttribute attribute = field.GetCustomAttribute<DescriptionAttribute>();
            string text = attribute != null ? attribute.Description : field.Name;
            if (text == description)
                return (T)field.GetValue(null);
        }
        return default(T);
    }
}
