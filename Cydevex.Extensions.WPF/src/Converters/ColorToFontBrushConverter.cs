/*
 * Picks a black or white text brush that contrasts with the bound color, based on its weighted
 * brightness. Converting back returns the brush's Color.
 */
using System.Windows.Media;

namespace Cydevex.Extensions.WPF.Converters;

public sealed class ColorToFontBrushConverter : ValueConverterBase<System.Windows.Media.Color, SolidColorBrush>
{
    public override SolidColorBrush ConvertCore(System.Windows.Media.Color color, Type targetType,
        object? parameter, System.Globalization.CultureInfo culture)
    {
        // The weights sum to 1000 and the division is integer: pure red gives 76245/1000 = 76, so
        // white text, while pure green gives 149, so black.
        var result = (color.R * 299 + color.G * 587 + color.B * 114) / 1000;
        return result > 127 ? new SolidColorBrush(Colors.Black) : new SolidColorBrush(Colors.White);
    }

    public override System.Windows.Media.Color ConvertBackCore(SolidColorBrush value, Type targetType,
        object? parameter, System.Globalization.CultureInfo culture)
    {
        return value.Color;
    }
}
