/*
 * Turns drawing graphics into model content. A picture becomes an image entry built from a
 * resolved link and its alt text, and a shape with a text box becomes a nested block of content.
 * For a shape, OnEnterShape calls StartShape and pushes the text box's block elements onto the
 * stack, and OnLeaveShape calls TryAppendShape, so the two calls pair up around the shape.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
using Cydevex.Documents.Docx.Extensions;
using Cydevex.Documents.Docx.Extensions.OpenXml;
using Cydevex.Extensions.Functional;
using Drawing = DocumentFormat.OpenXml.Drawing;
using DrawingShape = DocumentFormat.OpenXml.Office2010.Word.DrawingShape;

namespace Cydevex.Documents.Docx.ModelConversion;

public partial class ModelDocxConverter
{
    internal static void OnEnterPicture(Drawing.Pictures.Picture picture, ModelConversionState state)
    {
        var src = GetOrBuildImageLink();
        var altText = (picture.NonVisualPictureProperties?.NonVisualDrawingProperties).Description();

        // An image is appended when either the source or the alt text exists, so one of the two
        // may be null; a picture with neither adds nothing.
        if (src is not null || altText is not null)
        {
            state.AppendImage(src, altText);
        }

        return;

        string? GetOrBuildImageLink()
        {
            // Without a storage cache or a blip, no link can be produced.
            if (state.StorageCache is not { } storageCache) { return null; }
            if (picture.Blip() is not { } blip) { return null; }

            // An embedded image is tried first through the storage cache, with the first tuple
            // item used as the link. If that yields nothing, the blip's external link relationship
            // is tried next.
            if (blip.Embed() is { } embed && storageCache.ReadEmbedImage(embed) is { } embedUri && embedUri.Item1 is { } link)
            {
                return link;
            }

            if (blip.Link() is { } extLink && blip.GetMainDocumentPart()?.GetExternalRelationship(extLink) is { } extRelation)
            {
                // The absolute URI is returned when the external relationship's URI is
                // absolute; a relative one is kept as written.
                return extRelation.Uri.IsAbsoluteUri ? extRelation.Uri.AbsoluteUri : extRelation.Uri.OriginalString;
            }

            return null;
        }
    }

    internal static void OnEnterShape(DrawingShape.WordprocessingShape shape, ModelConversionState state)
    {
        // A shape without shape properties or without text box content is skipped, and StartShape
        // is not called for it.
        if (shape.ShapeProperties() is null) { return; }
        if (shape.TextBoxInfo2()?.TextBoxContent is not { } textBox) { return; }

        state.StartShape();

        // Only paragraphs, tables and content controls are pushed. A content control reaches
        // OnEnter's default case, which pushes its children.
        var cs = textBox.Elements()
            .Where(openXmlElement =>
            {
                if (openXmlElement is Paragraph) { return true; }
                if (openXmlElement is Table) { return true; }
                if (openXmlElement is SdtBlock) { return true; }
                return false;
            });

        state.Stack.PushElementChildren(cs);
    }

    internal static void OnLeavePicture(Drawing.Pictures.Picture picture, ModelConversionState state) { }

    internal static void OnLeaveShape(DrawingShape.WordprocessingShape shape, ModelConversionState state)
    {
        state.TryAppendShape();
    }
}
