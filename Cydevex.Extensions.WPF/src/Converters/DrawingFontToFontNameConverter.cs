/*
 * Exposes a System.Drawing.Font's Name as a string for display. No Font is rebuilt from a name
 * here, so converting back throws NotSupportedException.
 */
using System.Drawing;

namespace Cydevex.Extensions.WPF.Converters;

/// <summary>
/// <para>System.Drawing.Font から フォント名へのコンバータ</para>
/// </summary>
public sealed class DrawingFontToFontNameConverter : ValueConverterBase<Font, string>
{
    public override string ConvertCore(Font font, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        return font.Name;
    }

    public override Font ConvertBackCore(string value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
