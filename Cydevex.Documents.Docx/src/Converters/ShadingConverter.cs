using System.Globalization;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Cydevex.Documents.Docx.Converters;

internal static class ShadingConverter
{
    /// <summary>
    /// The colour a shading shows, as a Word colour value: the fill for clear, the pattern colour
    /// for solid, and for pctNN the pattern colour laid over the fill at NN percent. Stripes and
    /// crosses show the fill. An automatic pattern colour is black and an automatic fill is white.
    /// </summary>
    public static string ResolveShadingColor(ShadingPatternValues pattern, string color, string fill)
    {
        var percent = pattern switch
        {
            ShadingPatternValues.Solid => 100.0,
            ShadingPatternValues.Percent5 => 5.0,
            ShadingPatternValues.Percent10 => 10.0,
            ShadingPatternValues.Percent12 => 12.5,
            ShadingPatternValues.Percent15 => 15.0,
            ShadingPatternValues.Percent20 => 20.0,
            ShadingPatternValues.Percent25 => 25.0,
            ShadingPatternValues.Percent30 => 30.0,
            ShadingPatternValues.Percent35 => 35.0,
            ShadingPatternValues.Percent37 => 37.5,
            ShadingPatternValues.Percent40 => 40.0,
            ShadingPatternValues.Percent45 => 45.0,
            ShadingPatternValues.Percent50 => 50.0,
            ShadingPatternValues.Percent55 => 55.0,
            ShadingPatternValues.Percent60 => 60.0,
            ShadingPatternValues.Percent62 => 62.5,
            ShadingPatternValues.Percent65 => 65.0,
            ShadingPatternValues.Percent70 => 70.0,
            ShadingPatternValues.Percent75 => 75.0,
            ShadingPatternValues.Percent80 => 80.0,
            ShadingPatternValues.Percent85 => 85.0,
            ShadingPatternValues.Percent87 => 87.5,
            ShadingPatternValues.Percent90 => 90.0,
            ShadingPatternValues.Percent95 => 95.0,
            _ => 0.0,
        };
        if (percent == 0.0) return fill;

        var front = color == "auto" ? "000000" : color;
        var back = fill == "auto" ? "FFFFFF" : fill;
        if (!int.TryParse(front, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var frontRgb)
            || !int.TryParse(back, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var backRgb))
        {
            return percent >= 50.0 ? front : fill;
        }

        // Each channel moves from the fill towards the pattern colour by the percentage.
        int Blend(int shift) => (int)Math.Round(((backRgb >> shift) & 0xFF) + ((((frontRgb >> shift) & 0xFF) - ((backRgb >> shift) & 0xFF)) * percent / 100.0));
        return $"{Blend(16):X2}{Blend(8):X2}{Blend(0):X2}";
    }
}
