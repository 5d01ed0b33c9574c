/*
 * Captures a group shape's id, its per-paragraph text and the info records of its child shapes, so
 * that groups nest into a tree of IShapeInfo records.
 */
using DocumentFormat.OpenXml.Presentation;
using Cydevex.Documents.Pptx.Extensions;

namespace Cydevex.Documents.Pptx.Types;
public sealed record GroupShapeInfo(uint? Id, IEnumerable<string> Texts, IEnumerable<IShapeInfo> InnerShapes) : IShapeInfo
{
    public GroupShapeInfo(GroupShape groupShape)
        : this(groupShape.Id(),
            groupShape.GetTextDescendantsPerParagraph().ToArray(),
            groupShape.GroupShapeChildrenInfo().ToArray())
    {

    }
}
