/*
 * Turns a System.Drawing.Font's point size into WPF device-independent pixels for FontSize
 * bindings. Converting back throws.
 */
using System.Drawing;

namespace Cydevex.Extensions.WPF.Converters;

/// <summary>
/// <para>System.Drawing.Font から結果が デバイス非依存ピクセル数 になる System.Double へのコンバータ</para>
/// </summary>
public sealed class DrawingFontToFontSizeConverter : ValueConverterBase<Font, double>
{
    public override double ConvertCore(Font font, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        // A point is 1/72 inch and a device-independent pixel is 1/96 inch, so 12 pt becomes 12 ×
        // 96 / 72 = 16.
        return font.SizeInPoints * (96.0 / 72.0);
    }

    public override Font ConvertBackCore(double value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
