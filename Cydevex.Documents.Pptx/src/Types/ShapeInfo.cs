/*
 * Snapshots a plain shape's id and its text per paragraph into an IShapeInfo, using
 * GetTextPerParagraph instead of the descendant variant.
 */
using DocumentFormat.OpenXml.Presentation;
using Cydevex.Documents.Pptx.Extensions;

namespace Cydevex.Documents.Pptx.Types;
public sealed record ShapeInfo(uint? Id, IEnumerable<string> Texts) : IShapeInfo
{
    public ShapeInfo(Shape shape)
        : this(shape.Id(),
            shape.GetTextPerParagraph().ToArray())
    {

    }
}
