/*
 * Shifts the hue of a bound color by an angle given as the converter parameter and returns an
 * opaque result. Converting back throws NotSupportedException.
 */
using Cydevex.Extensions.Visuals;

namespace Cydevex.Extensions.WPF.Converters;

public class ColorRotedHueConverter : ValueConverterBase<System.Windows.Media.Color, System.Windows.Media.Color>
{
    public override System.Windows.Media.Color ConvertCore(System.Windows.Media.Color value, Type targetType,
        object? parameter, System.Globalization.CultureInfo culture)
    {
        // Only a boxed int counts here. Any other parameter, including a string written in XAML,
        // falls back to 120.
        var rotate = parameter is int rotateValue ? rotateValue : 120;

        var (r, g, b) = ColorUtility.RotateHue(value.R, value.G, value.B, rotate);
        return System.Windows.Media.Color.FromArgb(255, r, g, b);
    }

    public override System.Windows.Media.Color ConvertBackCore(System.Windows.Media.Color value, Type targetType,
        object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
