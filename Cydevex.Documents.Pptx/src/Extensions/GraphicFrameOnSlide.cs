using DocumentFormat.OpenXml.Presentation;

namespace Cydevex.Documents.Pptx.Extensions;

public static class GraphicFrameOnSlide
{
    /// <summary>
    /// Null when the id or any property level above it is absent.
    /// </summary>
    public static uint? Id(this GraphicFrame frame)
    {
        return frame.NonVisualGraphicFrameProperties?.NonVisualDrawingProperties?.Id?.Value;
    }

    /// <summary>
    /// Gets the texts per paragraph.
    /// Beware that not all the texts in a shape are presented.
    /// (For example a graphic frame only show tables if there are some we need to check that properly.)
    /// &lt;a:tabel&gt; are table not paragraph text.
    /// 
    /// Further details about Shapes see 
    /// 21.1.2.2.11 spTgt(Shape Target)
    /// 20.1.2.2.16 graphicFrame(Graphic Frame)
    /// 21.1.2.2.4 cNvGraphicFramePr (Graphic Frame Drawing Props)
    /// </summary>
    /// <param name="frame"></param>
    /// <returns></returns>
    public static IEnumerable<string> TextsPerParagraph(this GraphicFrame frame)
    {
        // Paragraphs at any depth are returned, one string each in document order, empty ones
        // included.
        return frame.GetTextDescendantsPerParagraph();
    }
}
