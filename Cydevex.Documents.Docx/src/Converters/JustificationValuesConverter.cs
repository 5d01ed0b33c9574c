/*
 * Maps a Word paragraph justification value to a CSS text-align keyword, mirroring left and right
 * when the paragraph is right-to-left.
 */
using DocumentFormat.OpenXml.Wordprocessing;

namespace Cydevex.Documents.Docx.Converters;

public static class JustificationValuesConverter
{
    /// <summary>
    /// Left with isBiDi true gives "right", and Right gives "left"; Start and End pass through
    /// unchanged. Both and Distribute become "justify", and kashida, NumTab, ThaiDistribute and any
    /// unmatched value fall back to "left" whatever isBiDi is.
    /// </summary>
    public static string ConvertToCss(this JustificationValues j, bool isBiDi) =>
        j switch
        {
            _ when JustificationValues.Left == j => isBiDi ? "right" : "left",
            _ when JustificationValues.Start == j => "start",
            _ when JustificationValues.Center == j => "center",
            _ when JustificationValues.Right == j => isBiDi ? "left" : "right",
            _ when JustificationValues.End == j => "end",

            _ when JustificationValues.Both == j => "justify",
            _ when JustificationValues.Distribute == j => "justify",

            _ when JustificationValues.HighKashida == j => "left",
            _ when JustificationValues.MediumKashida == j => "left",
            _ when JustificationValues.LowKashida == j => "left",
            _ when JustificationValues.NumTab == j => "left",
            _ when JustificationValues.ThaiDistribute == j => "left",
            _ => "left"
        };
}
