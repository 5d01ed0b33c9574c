/*
 * Captures a graphic frame's id and its per-paragraph descendant text, copied into an array, as an
 * IShapeInfo record.
 */
using DocumentFormat.OpenXml.Presentation;
using Cydevex.Documents.Pptx.Extensions;

namespace Cydevex.Documents.Pptx.Types;
public sealed record GraphicFrameInfo(uint? Id, IEnumerable<string> Texts) : IShapeInfo
{
    public GraphicFrameInfo(GraphicFrame graphicFrame)
        : this(graphicFrame.Id(),
            graphicFrame.GetTextDescendantsPerParagraph().ToArray())
    {

    }
}
