/*
 * Turns a System.Drawing.Font's Bold and Italic flags into one of four localized style labels from
 * the project resources. Converting back throws.
 */
using System.Drawing;
using Cydevex.Extensions.WPF.Properties;

namespace Cydevex.Extensions.WPF.Converters;

/// <summary>
/// <para>System.Drawing.Font から スタイル名 へのコンバータ</para>
/// </summary>
public sealed class DrawingFontToStyleTextConverter : ValueConverterBase<Font, string>
{
    public override string ConvertCore(Font font, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        // The combined case must be tested first. Otherwise a bold italic font would return at the
        // Bold check and never reach the BoldItalic label.
        if (font.Bold && font.Italic) return Resources.DrawingFontToStyleTextConverter_BoldItalic;
        if (font.Bold) return Resources.DrawingFontToStyleTextConverter_Bold;
        if (font.Italic) return Resources.DrawingFontToStyleTextConverter_Italic;
        return Resources.DrawingFontToStyleTextConverter_Normal;
    }

    public override Font ConvertBackCore(string value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
