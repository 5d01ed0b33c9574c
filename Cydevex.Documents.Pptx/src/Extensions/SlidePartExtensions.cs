/*
 * Reads a slide part's shape tree, notes and timing, and writes linked or embedded media out to a
 * directory. Shape-tree children are turned into IShapeInfo wrappers by runtime type, and
 * unrecognised elements are dropped. The typed getters use Elements<T>() and see only top-level
 * children. The by-id lookups use Descendants and also reach into group shapes. When
 * CommonSlideData or ShapeTree is missing, lookups return an empty sequence or null instead of
 * throwing.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;
using Cydevex.Documents.Pptx.Types;
using Cydevex.Extensions.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Cydevex.Documents.Pptx.Extensions;

public static class SlidePartExtensions
{
    /// <summary>
    /// Yields direct children in document order, including non-shape children of the tree. They are
    /// filtered out later by ShapeTreeChildrenInfo.
    /// </summary>
    public static IEnumerable<OpenXmlElement> ShapeTreeChildren(this SlidePart slidePart)
    {
        return slidePart.Slide.CommonSlideData?.ShapeTree?.Elements() ?? Enumerable.Empty<OpenXmlElement>();
    }

    public static IEnumerable<IShapeInfo> ShapeTreeChildrenInfo(this SlidePart slidePart)
    {
        // ShapeInfo maps unrecognised elements to null, and the Where drops them. The result has
        // one wrapper per recognised top-level child.
        return slidePart.ShapeTreeChildren().Select(ShapeInfo).Where(x => x != null);
    }

    public static IShapeInfo? ShapeInfo(OpenXmlElement e)
    {
        // Dispatches on runtime type, and a group becomes a single GroupShapeInfo without
        // expanding its members. Any other element returns null, so callers must filter.
        return e switch
        {
            ConnectionShape connectionShape => new ConnectionShapeInfo(connectionShape),
            ContentPart contentPart => new ContentPartInfo(contentPart),
            GraphicFrame graphicFrame => new GraphicFrameInfo(graphicFrame),
            GroupShape groupShape => new GroupShapeInfo(groupShape),
            Picture picture => new PictureInfo(picture),
            Shape shape => new ShapeInfo(shape),
            _ => null
        };
    }

    /// <summary>
    /// Get <see cref="Shape"/>s of slide.
    /// </summary>
    /// <param name="slidePart"></param>
    /// <returns></returns>
    public static IEnumerable<Shape> GetShapes(this SlidePart slidePart)
    {
        // Elements<Shape>() returns only top-level shapes, so a shape inside a GroupShape is not
        // returned here.
        var shapeTree = slidePart.Slide.CommonSlideData?.ShapeTree;
        if (shapeTree is null)
            return Enumerable.Empty<Shape>();
        return shapeTree.Elements<Shape>();
    }

    /// <summary>
    /// Get <see cref="ConnectionShape"/>s of slide.
    /// </summary>
    /// <param name="slidePart"></param>
    /// <returns></returns>
    public static IEnumerable<ConnectionShape> GetConnectionShapes(this SlidePart slidePart)
    {
        var shapeTree = slidePart.Slide.CommonSlideData?.ShapeTree;
        if (shapeTree is null)
            return Enumerable.Empty<ConnectionShape>();
        return shapeTree.Elements<ConnectionShape>();
    }

    /// <summary>
    /// Get <see cref="GroupShape"/>s of slide.
    /// </summary>
    /// <param name="slidePart"></param>
    /// <returns></returns>
    public static IEnumerable<GroupShape> GetGroupShapes(this SlidePart slidePart)
    {
        var shapeTree = slidePart.Slide.CommonSlideData?.ShapeTree;
        if (shapeTree is null)
            return Enumerable.Empty<GroupShape>();
        return shapeTree.Elements<GroupShape>();
    }

    /// <summary>
    /// Get <see cref="Picture"/>s of slide.
    /// </summary>
    /// <param name="slidePart"></param>
    /// <returns></returns>
    public static IEnumerable<Picture> GetPictures(this SlidePart slidePart)
    {
        var shapeTree = slidePart.Slide.CommonSlideData?.ShapeTree;
        if (shapeTree is null)
            return Enumerable.Empty<Picture>();
        return shapeTree.Elements<Picture>();
    }

    /// <summary>
    /// Like the other typed getters, this lists only top-level frames and returns an empty sequence
    /// when there is no shape tree.
    /// </summary>
    public static IEnumerable<GraphicFrame> GetGraphicFrames(this SlidePart slidePart)
    {
        var shapeTree = slidePart.Slide.CommonSlideData?.ShapeTree;
        if (shapeTree is null)
            return Enumerable.Empty<GraphicFrame>();
        return shapeTree.Elements<GraphicFrame>();
    }

    /// <summary>
    /// Get <see cref="ContentPart"/>s of slide.
    /// </summary>
    /// <param name="slidePart"></param>
    /// <returns></returns>
    public static IEnumerable<ContentPart> GetContentParts(this SlidePart slidePart)
    {
        var shapeTree = slidePart.Slide.CommonSlideData?.ShapeTree;
        if (shapeTree is null)
            return Enumerable.Empty<ContentPart>();
        return shapeTree.Elements<ContentPart>();
    }

    public static Shape? GetSlideShape(this SlidePart slidePart, UInt32 shapeId)
    {
        // Searches only top-level shapes, unlike GetShapeById, and returns the first match or
        // null.
        return slidePart.GetShapes().FirstOrDefault(x => x.IsInSlide(shapeId));
    }

    /// <summary>
    /// Get Note shapes of slide.
    /// </summary>
    /// <param name="slidePart"></param>
    /// <returns></returns>
    public static IEnumerable<Shape> GetNoteShapes(this SlidePart slidePart)
    {
        // Reads the shape tree of the attached notes slide. A slide with no NotesSlidePart yields
        // an empty sequence.
        var shapeTree = slidePart.NotesSlidePart?.NotesSlide.CommonSlideData?.ShapeTree;
        if (shapeTree is null)
            return Enumerable.Empty<Shape>();
        return shapeTree.Elements<Shape>();
    }

    public static string? GetSlideNoteText(this SlidePart slidePart)
    {
        var bodyShapes = slidePart.GetNoteBodyShapes();
        // Paragraphs within each body shape are joined by newlines, and then the shapes are joined
        // the same way. For example, shapes with paragraphs ["a","b"] and ["c"] give "a", "b" and
        // "c" on three lines. With no body shapes the result is an empty string, not null.
        return string.Join(System.Environment.NewLine, bodyShapes.Select(s => string.Join(System.Environment.NewLine, s.GetTextPerParagraph())));
    }

    public static IEnumerable<Shape> GetNoteBodyShapes(this SlidePart slidePart)
    {
        return slidePart.GetNoteShapes().Where(x => x.IsNoteBodyShape());
    }

    // GetByID
    public static Shape? GetShapeById(this SlidePart slidePart, int shapeId)
    {
        var shapeTree = slidePart.Slide.CommonSlideData?.ShapeTree;
        if (shapeTree is null)
            return null;
        // Descendants walks the whole tree in document order, including group contents. The first
        // shape that satisfies Is(shapeId) wins.
        return shapeTree.Descendants<Shape>().FirstOrDefault(x => x.Is(shapeId));
    }

    public static Picture? GetPictureById(this SlidePart slidePart, int id)
    {
        var shapeTree = slidePart.Slide.CommonSlideData?.ShapeTree;
        if (shapeTree is null)
            return null;
        // Walks into groups the same way GetShapeById does and returns the first picture whose
        // drawing-properties id matches.
        return shapeTree.Descendants<Picture>().FirstOrDefault(x => HasPictureId(x, id));

        static bool HasPictureId(Picture x, int localShapeId)
        {
            // A picture missing any element on this path compares null against the id and never
            // matches.
            return x.NonVisualPictureProperties?.NonVisualDrawingProperties?.Id?.Value == localShapeId;
        }
    }

    public static string? GetDataPartReferenceRelationship(this SlidePart slidePart, string? id, DirectoryPath directory)
    {
        // Relationship ids are compared case-insensitively. An unknown id returns null before any
        // file is touched.
        var relationship = slidePart.DataPartReferenceRelationships.FirstOrDefault(x => string.Equals(x.Id, id, StringComparison.InvariantCultureIgnoreCase));
        if (relationship is null)
            return null;

        // The file name is the last non-empty "/" segment of the relationship URI, so
        // "/ppt/media/media1.mp4" gives "media1.mp4".
        var fileName = relationship.Uri.OriginalString.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries).Last();
        var filePath = (FilePath)Path.Combine(directory, fileName);
        filePath = filePath.EnsureNotExists();

        using Stream fs = relationship.DataPart.GetStream();
        using FileStream stream = File.Create(filePath.GetWritePathOrThrow());
        // The data part is copied byte for byte into the new file. Both streams are disposed when
        // the method returns.
        fs.CopyTo(stream);
        return filePath;
    }

    public static string? GetExternalReferenceRelationship(this SlidePart slidePart, string? id, DirectoryPath directory)
    {
        var relationship = slidePart.ExternalRelationships.FirstOrDefault(x => string.Equals(x.Id, id, StringComparison.InvariantCultureIgnoreCase));
        if (relationship is null)
            return null;

        // A relationship whose target is the literal text "NULL" is treated as having no linked
        // file.
        if (relationship.Uri.OriginalString is "NULL")
            return null;

        // Only absolute file URIs are copied. Web addresses and relative targets fall through and
        // return null.
        if (relationship.Uri.IsFile && relationship.Uri.IsAbsoluteUri)
        {
            // The linked file is read from its local path on disk and copied into the directory
            // under its own file name.
            FilePath filePath = relationship.Uri.LocalPath;
            FilePath destinationPath = directory.GetFile(filePath.GetFileName()).EnsureNotExists();
            File.Copy(filePath.GetReadPathOrThrow(), destinationPath.GetWritePathOrThrow());
            return destinationPath;
        }

        return null;
    }

    /// <summary>
    /// Effects that are started by either a mouse click, begins playing after other main sequence effects are completed or after a specified time has passed.
    /// </summary>
    /// <param name="slidePart"></param>
    /// <returns></returns>
    public static IEnumerable<CommonTimeNode> GetEffectsInMainSequence(this SlidePart slidePart)
    {
        var timing = slidePart.Slide.Timing;
        // A slide without timing data has no animations, so an empty sequence is returned.
        if (timing is null)
            return Enumerable.Empty<CommonTimeNode>();
        // Takes the first node in document order whose type is the main sequence.
        var mainSequence = timing.Descendants<CommonTimeNode>().FirstOrDefault(x => x.NodeType is { Value: TimeNodeValues.MainSequence });
        if (mainSequence is null)
            return Enumerable.Empty<CommonTimeNode>();
        // Descendants excludes the main-sequence node itself but includes nested nodes at every
        // depth. Nodes without a node type are skipped.
        return mainSequence.Descendants<CommonTimeNode>().Where(x => !(x.NodeType is null));
    }

    public static Stream GetImage(this SlidePart? sp, string? rId)
    {
        // A null part or id gives Stream.Null, which reads as empty, rather than an exception.
        if (sp is null || rId is null)
            return Stream.Null;

        try
        {
            // GetPartById fails on an unknown id. The catch turns that failure, and any other,
            // into Stream.Null, so callers cannot tell a missing part from a non-image part.
            var part = sp.GetPartById(rId);

            if (part is ImagePart)
            {
                // The caller owns the returned stream and must dispose it.
                return part.GetStream();
            }
            return Stream.Null;
        }
        catch
        {
            return Stream.Null;
        }
    }
}
