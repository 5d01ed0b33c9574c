/*
 * Records a content part's id and per-paragraph descendant text as an IShapeInfo, reading the text
 * once through ToArray.
 */
using DocumentFormat.OpenXml.Presentation;
using Cydevex.Documents.Pptx.Extensions;

namespace Cydevex.Documents.Pptx.Types;
public sealed record ContentPartInfo(uint? Id, IEnumerable<string> Texts) : IShapeInfo
{
    public ContentPartInfo(ContentPart contentPart)
        : this(contentPart.Id(),
            contentPart.GetTextDescendantsPerParagraph().ToArray())
    {

    }
}
