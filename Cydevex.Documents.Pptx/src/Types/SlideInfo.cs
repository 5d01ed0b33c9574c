/*
 * Groups a slide's id, its note and the info records of its shapes.
 */
namespace Cydevex.Documents.Pptx.Types;
public sealed record SlideInfo(uint SlideId, SlideNote SlideNote, IEnumerable<IShapeInfo> Shapes)
{
}
