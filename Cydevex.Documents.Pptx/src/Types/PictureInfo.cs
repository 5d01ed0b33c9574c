/*
 * Snapshots a picture's id and per-paragraph descendant text as an IShapeInfo, read once through
 * ToArray.
 */
using DocumentFormat.OpenXml.Presentation;
using Cydevex.Documents.Pptx.Extensions;

namespace Cydevex.Documents.Pptx.Types;
public sealed record PictureInfo(uint? Id, IEnumerable<string> Texts) : IShapeInfo
{
    public PictureInfo(Picture picture)
        : this(picture.Id(),
            picture.GetTextDescendantsPerParagraph().ToArray())
    {

    }
}
