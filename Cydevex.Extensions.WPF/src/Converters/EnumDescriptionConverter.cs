/*
 * Shows an enum value as its DescriptionAttribute text, falling back to ToString. It maps such
 * text back to an enum value by scanning the target type's values.
 */
using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.Extensions.WPF.Converters;

/// <summary>
/// Enum を DescriptionAttribute を利用して変換するコンバータ
/// </summary>
public sealed class EnumDescriptionConverter : ValueConverterBase<object, string>
{
    public override string ConvertCore(object value, Type targetType, object? parameter,
        System.Globalization.CultureInfo culture)
    {
        return EnumDescription.GetDescription(value) ?? (value.ToString() ?? "");
    }

    public override object ConvertBackCore(string value, Type targetType, object? parameter,
        System.Globalization.CultureInfo culture)
    {
        // Matching is exact, and the first value in Enum.GetValues order wins. A non-enum target
        // type or text that matches nothing yields a new plain object.
        if (targetType.IsEnum)
            foreach (var item in Enum.GetValues(targetType))
            {
                if (EnumDescription.GetDescription(item) == value) return item;
            }

        return new object();
    }
}
