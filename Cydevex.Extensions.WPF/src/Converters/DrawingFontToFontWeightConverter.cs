/*
 * Maps a System.Drawing.Font to FontWeights.Bold when its Bold flag is set and to
 * FontWeights.Regular otherwise, so only these two weights can result. Converting back throws.
 */
using System.Drawing;

namespace Cydevex.Extensions.WPF.Converters;

/// <summary>
/// <para>System.Drawing.Font から System.Windows.FontWeight へのコンバータ</para>
/// </summary>
public sealed class DrawingFontToFontWeightConverter : ValueConverterBase<Font, System.Windows.FontWeight>
{
    public override System.Windows.FontWeight ConvertCore(Font font, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        return font.Bold ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Regular;
    }

    public override Font ConvertBackCore(System.Windows.FontWeight value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
