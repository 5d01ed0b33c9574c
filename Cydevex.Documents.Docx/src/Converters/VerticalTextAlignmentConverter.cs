using DocumentFormat.OpenXml.Wordprocessing;

namespace Cydevex.Documents.Docx.Converters;

public static class VerticalTextAlignmentConverter
{
    /// <summary>
    /// Top, Baseline and Bottom keep their names, and Center becomes "middle". Auto and any
    /// unmatched value return null, meaning no CSS value is produced.
    /// </summary>
    public static string? ConvertToCss(this VerticalTextAlignmentValues textAlignment)
    {
        return textAlignment switch
        {
            _ when textAlignment == VerticalTextAlignmentValues.Top => "top",
            _ when textAlignment == VerticalTextAlignmentValues.Center => "middle",
            _ when textAlignment == VerticalTextAlignmentValues.Baseline => "baseline",
            _ when textAlignment == VerticalTextAlignmentValues.Bottom => "bottom",
            _ when textAlignment == VerticalTextAlignmentValues.Auto => null,
            _ => null
        };
    }
}
