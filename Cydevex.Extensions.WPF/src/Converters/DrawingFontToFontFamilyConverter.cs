/*
 * Builds a WPF FontFamily from the Name of a System.Drawing.Font. Size, style and weight are not
 * carried here; the other DrawingFont converters cover those. Converting back throws.
 */
using System.Drawing;

namespace Cydevex.Extensions.WPF.Converters;

/// <summary>
/// <para>System.Drawing.Font から System.Windows.Media.FontFamily へのコンバータ</para>
/// </summary>
public sealed class DrawingFontToFontFamilyConverter : ValueConverterBase<Font, System.Windows.Media.FontFamily>
{
    public override System.Windows.Media.FontFamily ConvertCore(Font font, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        return new(font.Name);
    }

    public override Font ConvertBackCore(System.Windows.Media.FontFamily value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
