/*
 * Lists and wraps the direct children of a group shape. GroupShapeChildrenInfo passes each child
 * through ShapeInfo to get an IShapeInfo wrapper, keeps document order, and drops kinds that have
 * no wrapper. Each typed getter filters the direct children to one element type. Nested groups
 * show up only as GroupShape entries and must be walked separately.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Presentation;
using Cydevex.Documents.Pptx.Types;

namespace Cydevex.Documents.Pptx.Extensions;

public static class GroupShapeExtensions
{
    public static uint? Id(this GroupShape groupShape)
    {
        return groupShape.NonVisualGroupShapeProperties?.NonVisualDrawingProperties?.Id?.Value;
    }

    /// <summary>
    /// Gets all graphics items in order (see 20.1.2.2.-)
    /// </summary>
    /// <param name="groupShape"></param>
    /// <returns></returns>
    public static IEnumerable<OpenXmlElement> GroupShapeChildren(this GroupShape groupShape)
    {
        return groupShape.Elements();
    }

    /// <summary>
    /// Beware not all elements are supported because of missing test data.
    /// </summary>
    /// <param name="groupShape"></param>
    /// <returns></returns>
    public static IEnumerable<IShapeInfo> GroupShapeChildrenInfo(this GroupShape groupShape)
    {
        // The Where removes the nulls that ShapeInfo returns for unmatched elements, so the result
        // holds only wrappers.
        return groupShape.GroupShapeChildren().Select(ShapeInfo).Where(x => x is not null)!;
    }

    public static IShapeInfo? ShapeInfo(OpenXmlElement e)
    {
        // Each arm names a distinct element class, so an element matches at most one arm. Anything
        // else, such as the group's own non-visual properties, maps to null.
        return e switch
        {
            ConnectionShape connectionShape => new ConnectionShapeInfo(connectionShape),
            ContentPart contentPart => new ContentPartInfo(contentPart),
            GraphicFrame graphicFrame => new GraphicFrameInfo(graphicFrame),
            GroupShape groupShape => new GroupShapeInfo(groupShape),
            Picture picture => new PictureInfo(picture),
            Shape shape => new Types.ShapeInfo(shape),
            _ => null
        };
    }

    public static IEnumerable<Shape> GetSlideShapes(this GroupShape groupShape)
    {
        // The null check returns an empty sequence for a missing group, since an extension method
        // can be called on null.
        return groupShape?.Elements<Shape>() ?? Enumerable.Empty<Shape>();
    }

    public static IEnumerable<ConnectionShape> GetSlideConnectionShapes(this GroupShape groupShape)
    {
        return groupShape?.Elements<ConnectionShape>() ?? Enumerable.Empty<ConnectionShape>();
    }

    public static IEnumerable<GroupShape> GetSlideGroupShapes(this GroupShape groupShape)
    {
        return groupShape?.Elements<GroupShape>() ?? Enumerable.Empty<GroupShape>();
    }

    public static IEnumerable<Picture> GetSlidePictures(this GroupShape groupShape)
    {
        return groupShape?.Elements<Picture>() ?? Enumerable.Empty<Picture>();
    }

    public static IEnumerable<GraphicFrame> GetGraphicFrames(this GroupShape groupShape)
    {
        return groupShape?.Elements<GraphicFrame>() ?? Enumerable.Empty<GraphicFrame>();
    }
}
