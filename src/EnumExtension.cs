/*
 * Adds GetDescription to any enum value, returning the DescriptionAttribute text on its matching
 * field, or null when there is none.
 */
using System;
using System.ComponentModel;
using System.Reflection;
 
public static class EnumExtension
{
    public static string GetDescription(this Enum value)
    {
        Type type = value.GetType();
        // Enum.GetName gives null for values matching no named member, such as flag combinations
        // or out-of-range casts.
        string name = Enum.GetName(type, value);
        if (name != null)
        {
            FieldInfo field = type.GetField(name);
            if (field != null)
            {
                DescriptionAttribute attr =
                           Attribute.GetCustomAttribute(field,
                             typeof(DescriptionAttribute)) as DescriptionAttribute;
                if (attr != null)
                {
                    return attr.Description;
                }
            }
        }
        return null;
    }
}
