/*
 * Maps a System.Drawing.Font to FontStyles.Italic when its Italic flag is set and to
 * FontStyles.Normal otherwise. Bold, underline and strikeout play no part, and converting back
 * throws.
 */
using System.Drawing;

namespace Cydevex.Extensions.WPF.Converters;

/// <summary>
/// <para>System.Drawing.Font から System.Windows.FontStyle へのコンバータ</para>
/// </summary>
public sealed class DrawingFontToFontStyleConverter : ValueConverterBase<Font, System.Windows.FontStyle>
{
    public override System.Windows.FontStyle ConvertCore(Font font, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        return font.Italic ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal;
    }

    public override Font ConvertBackCore(System.Windows.FontStyle value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
