/*
 * Translates Word border settings into CSS: a border kind becomes a border-style keyword, the kind
 * plus the Word size becomes a width in points, and a Word colour becomes a CSS colour.
 * GetCssBorderSizeValueCore computes the width and GetCssBorderSizeValue formats it. Colours other
 * than auto go through ColorConverter.ConvertForeground.
 */
using DocumentFormat.OpenXml.Wordprocessing;

namespace Cydevex.Documents.Docx.Converters;

internal static class BorderCssConverter
{
    /// <summary>
    /// Word has many more patterns than CSS, so each one collapses to the nearest keyword:
    /// multi-line kinds become double, the 3D kinds become ridge or groove, and unlisted kinds
    /// become solid.
    /// </summary>
    public static string GetCssBorderStyleValue(this BorderValues borderValues)
    {
        return borderValues switch
        {
            BorderValues.None => "none",
            BorderValues.Nil => "none",
            BorderValues.Single => "solid",
            BorderValues.Dotted => "dotted",
            BorderValues.DashSmallGap => "dashed",
            BorderValues.Dashed => "dashed",
            BorderValues.DotDash => "dashed",
            BorderValues.DotDotDash => "dashed",

            BorderValues.Double => "double",
            BorderValues.Triple => "double",
            BorderValues.ThinThickSmallGap => "double",
            BorderValues.ThickThinSmallGap => "double",
            BorderValues.ThinThickThinSmallGap => "double",
            BorderValues.ThickThinMediumGap => "double",
            BorderValues.ThinThickMediumGap => "double",
            BorderValues.ThinThickThinMediumGap => "double",
            BorderValues.ThinThickLargeGap => "double",
            BorderValues.ThickThinLargeGap => "double",
            BorderValues.ThinThickThinLargeGap => "double",
            BorderValues.Wave => "solid",
            BorderValues.DoubleWave => "double",
            BorderValues.DashDotStroked => "solid",
            BorderValues.ThreeDEmboss => "ridge",
            BorderValues.ThreeDEngrave => "groove",
            BorderValues.Outset => "outset",
            BorderValues.Inset => "inset",
            _ => "solid"
        };
    }

    public static string GetCssBorderSizeValue(uint borderSize, BorderValues borderValues)
    {
        var size = GetCssBorderSizeValueCore(borderSize, borderValues);
        // Invariant culture keeps a period as the decimal separator, so 1.5 becomes 1.50pt in any
        // locale.
        return size.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + "pt";
    }

    /// <summary>
    /// Word sizes are eighths of a point. Single, and any kind without its own arm, clamps the size
    /// to 2..96, divides it by 8 and keeps at least 1pt, so 4 gives 1pt and 24 gives 3pt. Double
    /// steps from 2.5pt to 6.75pt and then uses a third of the size, so 24 gives 8pt.
    /// </summary>
    public static double GetCssBorderSizeValueCore(uint borderSize, BorderValues borderValues)
    {
        // Arms are tried in order, so the guard on an enum name containing dash, in any case, sets
        // the width before the fixed arms are reached. Up to 4 gives 1pt, up to 12 gives 1.5pt,
        // and anything larger gives 2pt.
        return borderValues switch
        {
            BorderValues.Single => Math.Max(1, Math.Min(96, Math.Max(2, borderSize)) / 8.0),
            BorderValues.Double => borderSize switch
            {
                <= 8 => 2.5,
                > 8 and <= 18 => 6.75,
                _ => borderSize / 3.0
            },

            BorderValues.Triple => borderSize switch
            {
                <= 8 => 8,
                > 8 and <= 18 => 11.25,
                _ => 11.25
            },

            _ when borderValues.ToString().Contains("dash",
                    StringComparison
                        .InvariantCultureIgnoreCase) => // 破線は隙間があるのでしっかりとした太さとする
                borderSize switch
                {
                    <= 4 => 1,
                    > 4 and <= 12 => 1.5,
                    _ => 2
                },
            BorderValues.Dotted => 1,
            BorderValues.DashSmallGap => 1,
            BorderValues.Dashed => 1,
            BorderValues.DotDash => 1,
            BorderValues.DotDotDash => 1,

            BorderValues.ThinThickSmallGap => 4.5,
            BorderValues.ThickThinSmallGap => 4.5,
            BorderValues.ThinThickThinSmallGap => 6,
            BorderValues.ThickThinMediumGap => 6,
            BorderValues.ThinThickMediumGap => 6,
            BorderValues.ThinThickThinMediumGap => 9,
            BorderValues.ThinThickLargeGap => 5.25,
            BorderValues.ThickThinLargeGap => 5.25,
            BorderValues.ThinThickThinLargeGap => 9,
            BorderValues.Wave => 3,
            BorderValues.DoubleWave => 5.25,
            BorderValues.DashDotStroked => 3,
            BorderValues.ThreeDEmboss => 6,
            BorderValues.ThreeDEngrave => 6,
            BorderValues.Outset => 4.5,
            BorderValues.Inset => 4.5,
            _ => Math.Max(1, Math.Min(96, Math.Max(2, borderSize)) / 8.0),
        };
    }

    public static string GetCssBorderColor(string c)
    {
        // auto maps to the CSS system colour windowtext instead of a fixed colour.
        if (c == "auto") return "windowtext";

        return ColorConverter.ConvertForeground(c);
    }
}
