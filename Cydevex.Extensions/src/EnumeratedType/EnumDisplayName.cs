/*
 * Same lookup as EnumDescription but for EnumDisplayNameAttribute; null when no single member
 * matches or the attribute is absent.
 */
using System.Reflection;

namespace Cydevex.Extensions.EnumeratedType;

public static class EnumDisplayName
{
    public static string? GetDisplayName<T>(this T t) where T : Enum
    {
        var myType = t.GetType();
        var name = t.ToString();
        var fieldInfo = myType.GetField(name);
        var attr = fieldInfo?.GetCustomAttribute<EnumDisplayNameAttribute>();

        return attr?.DisplayName;
    }

    public static string? GetDisplayName(object value)
    {
        var myType = value.GetType();
        // Enum.GetName throws if value is not an enum and returns null for a value with no member
        // name, which returns early.
        var name = Enum.GetName(myType, value);
        if (name == null) return null;
        var fieldInfo = myType.GetField(name);
        var attr = fieldInfo?.GetCustomAttribute<EnumDisplayNameAttribute>();

        return attr?.DisplayName;
    }
}
