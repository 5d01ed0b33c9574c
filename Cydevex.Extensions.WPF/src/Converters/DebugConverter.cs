/*
 * Returns the bound value unchanged in both directions but breaks into the debugger first, so a
 * binding's values can be inspected as they pass through.
 */
using System.Windows.Data;

namespace Cydevex.Extensions.WPF.Converters;

/// <summary>
/// デバッグ用のコンバータ
/// </summary>
public sealed class DebugConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        System.Diagnostics.Debugger.Break();
        return value;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        System.Diagnostics.Debugger.Break();
        return value;
    }
}
