/*
 * Reads the EnumDescriptionAttribute from an enum member's field, giving null when the value names
 * no single member or the field lacks the attribute.
 */
using System.Reflection;

namespace Cydevex.Extensions.EnumeratedType;

public static class EnumDescription
{
    public static string? GetDescription<T>(this T t) where T : Enum
    {
        var myType = t.GetType();
        // A combined flags value or an undefined number becomes a list or digits here, so GetField
        // finds no field.
        var name = t.ToString();
        var fieldInfo = myType.GetField(name);
        var descriptionAttribute = fieldInfo?.GetCustomAttribute<EnumDescriptionAttribute>();

        return descriptionAttribute?.Description;
    }

    public static string? GetDescription(object value)
    {
        var myType = value.GetType();
        var name = Enum.GetName(myType, value);
        if (name == null) return null;
        var fieldInfo = myType.GetField(name);
        var descriptionAttribute = fieldInfo?.GetCustomAttribute<EnumDescriptionAttribute>();

        return descriptionAttribute?.Description;
    }
}
