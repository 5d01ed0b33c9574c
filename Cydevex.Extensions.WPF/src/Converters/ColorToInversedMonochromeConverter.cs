/*
 * Maps a bound color to opaque black when ColorUtility.GetBrightness reports more than 127, and to
 * opaque white otherwise, giving a contrasting color. The input alpha is dropped, and converting
 * back throws.
 */
using Cydevex.Extensions.Visuals;

namespace Cydevex.Extensions.WPF.Converters;

public class ColorToInversedMonochromeConverter : ValueConverterBase<System.Windows.Media.Color, System.Windows.Media.Color>
{
    public override System.Windows.Media.Color ConvertCore(System.Windows.Media.Color value, Type targetType,
        object? parameter, System.Globalization.CultureInfo culture)
    {
        // A brightness of exactly 127 fails this test, so it still yields white.
        if (ColorUtility.GetBrightness(value.R, value.G, value.B) > 127)
            return System.Windows.Media.Color.FromArgb(255, 0x00, 0x00, 0x00);

        return System.Windows.Media.Color.FromArgb(255, 0xff, 0xff, 0xff);
    }

    public override System.Windows.Media.Color ConvertBackCore(System.Windows.Media.Color value, Type targetType,
        object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
