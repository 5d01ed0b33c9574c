/*
 * Hands the bound Font's SizeInPoints straight to the binding as a float, unlike the converter
 * that yields device-independent pixels. Converting back throws NotSupportedException.
 */
using System.Drawing;

namespace Cydevex.Extensions.WPF.Converters;

/// <summary>
/// <para>System.Drawing.Font から ポイント数の System.Single へのコンバータ</para>
/// <para>.NET 内部の変換機構と異なり、ピクセル数を元にポイント数を算出するのではなく単純にプロパティの値を参照する</para>
/// </summary>
public sealed class DrawingFontToPointSizeConverter : ValueConverterBase<Font, float>
{
    public override float ConvertCore(Font font, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        // A 12 pt font yields 12 here, where the device-independent-pixel converter gives 16.
        return font.SizeInPoints;
    }

    public override Font ConvertBackCore(float value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
