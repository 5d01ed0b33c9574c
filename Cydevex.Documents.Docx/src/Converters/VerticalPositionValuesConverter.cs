/*
 * Maps a Word run's vertical position to a CSS vertical-align keyword: "super" or "sub", with
 * "baseline" for Baseline and for any other value.
 */
using DocumentFormat.OpenXml.Wordprocessing;

namespace Cydevex.Documents.Docx.Converters;

public static class VerticalPositionValuesConverter
{
    public static string ConvertToCssValue(this VerticalPositionValues verticalPositionValues) =>
        verticalPositionValues switch
        {
            _ when verticalPositionValues == VerticalPositionValues.Baseline => "baseline",
            _ when verticalPositionValues == VerticalPositionValues.Superscript => "super",
            _ when verticalPositionValues == VerticalPositionValues.Subscript => "sub",
            _ => "baseline"
        };
}
