/*
 * Joins a paragraph's direct run texts in order. A run without text counts as empty, and other
 * child elements add nothing.
 */
using DocumentFormat.OpenXml.Drawing;

namespace Cydevex.Documents.Pptx.Extensions;

public static class DrawingParagraphExtensions
{
    /// <summary>
    /// Excluding Fld information.
    /// </summary>
    /// <param name="para"></param>
    /// <returns></returns>
    public static string GetParagraphText(this Paragraph para)
    {
        return string.Concat(para.Elements<Run>().Select(r => r.Text).Select(x => x?.Text ?? ""));
    }
}
