/*
 * Snapshots a connection shape's id and its per-paragraph descendant text into an IShapeInfo
 * record, with the texts held as an array.
 */
using DocumentFormat.OpenXml.Presentation;
using Cydevex.Documents.Pptx.Extensions;

namespace Cydevex.Documents.Pptx.Types;
public sealed record ConnectionShapeInfo(uint? Id, IEnumerable<string> Texts) : IShapeInfo
{
    public ConnectionShapeInfo(ConnectionShape connectionShape)
        : this(connectionShape.Id(),
            connectionShape.GetTextDescendantsPerParagraph().ToArray())
    {

    }
}
