/*
 * Wraps a bound color in a SolidColorBrush and reads the brush's Color back, so the conversion
 * round-trips in both directions.
 */
using System.Windows;
using System.Windows.Media;

namespace Cydevex.Extensions.WPF.Converters;

/// <summary>
/// Color を SolidColorBrush に変換するコンバータ
/// </summary>
public sealed class ColorToSolidColorBrushConverter : ValueConverterBase<System.Windows.Media.Color, SolidColorBrush>
{
    public override SolidColorBrush ConvertCore(System.Windows.Media.Color color, Type targetType,
        object? parameter, System.Globalization.CultureInfo culture)
    {
        // Each call allocates a fresh, unfrozen brush, so no brush is shared between bindings.
        return new SolidColorBrush(color);
    }

    public override System.Windows.Media.Color ConvertBackCore(SolidColorBrush solidColorBrush, Type targetType,
        object? parameter, System.Globalization.CultureInfo culture)
    {
        return solidColorBrush.Color;
    }
}
