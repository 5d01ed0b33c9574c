/*
 * Builds a new notes slide element tree for a PowerPoint presentation with the Open XML SDK.
 * GenerateNotesSlide is the only entry point. It asks the private helpers for the group header and
 * for three placeholder shapes (slide image, notes body and slide number), appends them to a shape
 * tree in schema order, and wraps that tree with an extension list holding a random creation id,
 * followed by a color map override. No state is kept between calls, and each call draws fresh
 * GUIDs and a fresh random id. The returned element is not attached to any package part here.
 */
using System;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Office2010.PowerPoint;
using DocumentFormat.OpenXml.Presentation;
using Shape = DocumentFormat.OpenXml.Presentation.Shape;
using ShapeProperties = DocumentFormat.OpenXml.Presentation.ShapeProperties;
using TextBody = DocumentFormat.OpenXml.Presentation.TextBody;
using NonVisualShapeProperties = DocumentFormat.OpenXml.Presentation.NonVisualShapeProperties;
using NonVisualDrawingProperties = DocumentFormat.OpenXml.Presentation.NonVisualDrawingProperties;
using NonVisualShapeDrawingProperties = DocumentFormat.OpenXml.Presentation.NonVisualShapeDrawingProperties;
using NonVisualGroupShapeProperties = DocumentFormat.OpenXml.Presentation.NonVisualGroupShapeProperties;
using NonVisualGroupShapeDrawingProperties = DocumentFormat.OpenXml.Presentation.NonVisualGroupShapeDrawingProperties;
using GroupShapeProperties = DocumentFormat.OpenXml.Presentation.GroupShapeProperties;
using ApplicationNonVisualDrawingProperties = DocumentFormat.OpenXml.Presentation.ApplicationNonVisualDrawingProperties;
using CreationId = DocumentFormat.OpenXml.Office2010.PowerPoint.CreationId;
using Text = DocumentFormat.OpenXml.Drawing.Text;
using Offset = DocumentFormat.OpenXml.Drawing.Offset;
using Extents = DocumentFormat.OpenXml.Drawing.Extents;
namespace Cydevex.Documents.Pptx.Editing
{
    /// <summary>
    /// Stateless factory; every helper returns a new detached element, so the results of separate
    /// calls never share nodes.
    /// </summary>
    internal static class NoteGenerator
    {
        /// <summary>
        /// slideNum is written verbatim as the cached text of the slide number field and is never
        /// parsed, so any string such as "7" or "vii" is accepted.
        /// </summary>
        public static NotesSlide GenerateNotesSlide(string slideNum)
        {
            NotesSlide notesSlide = new NotesSlide();
            // Declaring the a, r and p prefixes on the root lets every descendant serialize with
            // these short prefixes instead of repeating namespace URIs.
            notesSlide.AddNamespaceDeclaration("a", "http://schemas.openxmlformats.org/drawingml/2006/main");
            notesSlide.AddNamespaceDeclaration("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            notesSlide.AddNamespaceDeclaration("p", "http://schemas.openxmlformats.org/presentationml/2006/main");
            var commonSlideData = new CommonSlideData();
            var shapeTree = new ShapeTree();
            var nonVisualGroupShapeProperties = CreateNonVsualGroupShapeProperty();
            var groupeShapeProperty = CreateGroupeShapeProperty();
            var slideImageShape = CreateSlideImageShape();
            var notesBodyShape = CreateNotesBodyShape();
            var slideNumberShape = CreateSlideNumberShape(slideNum);
            // Append order follows the PresentationML sequence for a shape tree: group non-visual
            // properties, then group shape properties, then the shapes. Shape Ids 1 to 4 across
            // the helpers are unique within this tree.
            shapeTree.Append(nonVisualGroupShapeProperties);
            shapeTree.Append(groupeShapeProperty);
            shapeTree.Append(slideImageShape);
            shapeTree.Append(notesBodyShape);
            shapeTree.Append(slideNumberShape);
            var commonSlideDataExtensionList = new CommonSlideDataExtensionList();
            // The extension Uri is a fresh GUID in braced "B" format, for example
            // "{0f8fad5b-d9cb-469f-a165-70867728950e}", so it differs on every call.
            var commonSlideDataExtension = new CommonSlideDataExtension() { Uri = $"{Guid.NewGuid():B}" };
            var creanticId = new CreationId() { Val = GetUInt32Value() };
            // The p14 prefix is declared on the creation id element itself because the root only
            // declares a, r and p.
            creanticId.AddNamespaceDeclaration("p14", "http://schemas.microsoft.com/office/powerpoint/2010/main");
            commonSlideDataExtension.Append(creanticId);
            commonSlideDataExtensionList.Append(commonSlideDataExtension);
            // The shape tree must come before the extension list inside the common slide data, so
            // these two appends cannot be swapped.
            commonSlideData.Append(shapeTree);
            commonSlideData.Append(commonSlideDataExtensionList);
            // An empty MasterColorMapping child makes the notes slide reuse the color mapping of
            // its master instead of defining its own.
            var colorMapOverride = new ColorMapOverride();
            var masterColorMapping = new MasterColorMapping();
            colorMapOverride.Append(masterColorMapping);
            // The common slide data must come before the color map override in the notes slide
            // sequence.
            notesSlide.Append(commonSlideData);
            notesSlide.Append(colorMapOverride);
            return notesSlide;
        }
        /// <summary>
        /// Non-visual header of the group that the shape tree itself represents, taking Id 1 with
        /// an empty name so the placeholders can use Ids 2 to 4.
        /// </summary>
        private static NonVisualGroupShapeProperties CreateNonVsualGroupShapeProperty()
        {
            var nonVisualGroupShapeProperties = new NonVisualGroupShapeProperties();
            var nonVisualDrawingProperties = new NonVisualDrawingProperties() { Id = 1U, Name = "" };
            var nonVisualGroupShapeDrawingProperties = new NonVisualGroupShapeDrawingProperties();
            var applicationNonVisualDrawingProperties = new ApplicationNonVisualDrawingProperties();
            nonVisualGroupShapeProperties.Append(nonVisualDrawingProperties);
            nonVisualGroupShapeProperties.Append(nonVisualGroupShapeDrawingProperties);
            nonVisualGroupShapeProperties.Append(applicationNonVisualDrawingProperties);
            return nonVisualGroupShapeProperties;
        }
        /// <summary>
        /// Every offset and extent here is zero, so the group transform adds no shift or scaling to
        /// the placeholder shapes inside it.
        /// </summary>
        private static GroupShapeProperties CreateGroupeShapeProperty()
        {
            var groupShapeProperties = new GroupShapeProperties();
            var transformGroup = new TransformGroup();
            var offset1 = new Offset() { X = 0L, Y = 0L };
            var extents1 = new Extents() { Cx = 0L, Cy = 0L };
            var childOffset = new ChildOffset() { X = 0L, Y = 0L };
            var childExtents = new ChildExtents() { Cx = 0L, Cy = 0L };
            transformGroup.Append(offset1);
            transformGroup.Append(extents1);
            transformGroup.Append(childOffset);
            transformGroup.Append(childExtents);
            groupShapeProperties.Append(transformGroup);
            return groupShapeProperties;
        }
        private static Shape CreateSlideImageShape()
        {
            var shape = new Shape();
            var nonVisualShapeProperties2 = new NonVisualShapeProperties();
            var nonVisualDrawingProperties2 = new NonVisualDrawingProperties() { Id = 2U, Name = "スライド イメージ プレースホルダー 1" };
            var nonVisualShapeDrawingProperties2 = new NonVisualShapeDrawingProperties();
            // These locks tell editors to block grouping, rotation and aspect-ratio changes for
            // the slide thumbnail.
            var shapeLocks = new ShapeLocks() { NoGrouping = true, NoRotation = true, NoChangeAspect = true };
            nonVisualShapeDrawingProperties2.Append(shapeLocks);
            var applicationNonVisualDrawingProperties2 = new ApplicationNonVisualDrawingProperties();
            // The slide image placeholder has no Index, so it is matched to the master by type
            // alone.
            var placeholderShape1 = new PlaceholderShape() { Type = PlaceholderValues.SlideImage };
            applicationNonVisualDrawingProperties2.Append(placeholderShape1);
            nonVisualShapeProperties2.Append(nonVisualDrawingProperties2);
            nonVisualShapeProperties2.Append(nonVisualShapeDrawingProperties2);
            nonVisualShapeProperties2.Append(applicationNonVisualDrawingProperties2);
            // Shape properties are left empty in all three placeholders, so their position and
            // size are inherited from the matching placeholder on the notes master.
            var shapeProperties2 = new ShapeProperties();
            shape.Append(nonVisualShapeProperties2);
            shape.Append(shapeProperties2);
            return shape;
        }
        private static Shape CreateNotesBodyShape()
        {
            var shape = new Shape();
            var nonVisualShapeProperties3 = new NonVisualShapeProperties();
            var nonVisualDrawingProperties3 = new NonVisualDrawingProperties() { Id = 3U, Name = "ノート プレースホルダー 2" };
            var nonVisualShapeDrawingProperties3 = new NonVisualShapeDrawingProperties();
            var shapeLocks2 = new ShapeLocks() { NoGrouping = true };
            nonVisualShapeDrawingProperties3.Append(shapeLocks2);
            var applicationNonVisualDrawingProperties3 = new ApplicationNonVisualDrawingProperties();
            // Index 1 pairs this body placeholder with the notes master's body placeholder of the
            // same index.
            var placeholderShape2 = new PlaceholderShape() { Type = PlaceholderValues.Body, Index = 1U };
            applicationNonVisualDrawingProperties3.Append(placeholderShape2);
            nonVisualShapeProperties3.Append(nonVisualDrawingProperties3);
            nonVisualShapeProperties3.Append(nonVisualShapeDrawingProperties3);
            nonVisualShapeProperties3.Append(applicationNonVisualDrawingProperties3);
            var shapeProperties3 = new ShapeProperties();
            var textBody = new TextBody();
            var bodyProperties = new BodyProperties();
            var listStyle = new ListStyle();
            // The paragraph holds only end-of-paragraph run properties, so the notes body starts
            // with no text but with US English as the primary language and Japanese as the
            // alternative.
            var paragraph = new Paragraph();
            var endParagraphRunProperties1 = new EndParagraphRunProperties()
            {
                Kumimoji = true,
                Language = "en-US",
                AlternativeLanguage = "ja-JP"
            };
            paragraph.Append(endParagraphRunProperties1);
            textBody.Append(bodyProperties);
            textBody.Append(listStyle);
            textBody.Append(paragraph);
            shape.Append(nonVisualShapeProperties3);
            shape.Append(shapeProperties3);
            shape.Append(textBody);
            return shape;
        }
        private static Shape CreateSlideNumberShape(string slideNum)
        {
            var shape = new Shape();
            var nonVisualShapeProperties4 = new NonVisualShapeProperties();
            var nonVisualDrawingProperties4 = new NonVisualDrawingProperties() { Id = 4U, Name = "スライド番号プレースホルダー 3" };
            var nonVisualShapeDrawingProperties4 = new NonVisualShapeDrawingProperties();
            var shapeLocks3 = new ShapeLocks() { NoGrouping = true };
            nonVisualShapeDrawingProperties4.Append(shapeLocks3);
            var applicationNonVisualDrawingProperties4 = new ApplicationNonVisualDrawingProperties();
            // The slide number placeholder is quarter size with Index 5, which pairs it with the
            // master's slide number placeholder.
            var placeholderShape3 = new PlaceholderShape() { Type = PlaceholderValues.SlideNumber, Size = PlaceholderSizeValues.Quarter, Index = 5U };
            applicationNonVisualDrawingProperties4.Append(placeholderShape3);
            nonVisualShapeProperties4.Append(nonVisualDrawingProperties4);
            nonVisualShapeProperties4.Append(nonVisualShapeDrawingProperties4);
            nonVisualShapeProperties4.Append(applicationNonVisualDrawingProperties4);
            var shapeProperties4 = new ShapeProperties();
            var textBody2 = new TextBody();
            var bodyProperties2 = new BodyProperties();
            var listStyle2 = new ListStyle();
            var paragraph2 = new Paragraph();
            // A "slidenum" field lets the renderer recompute the number on its own. Its Id is
            // another fresh braced GUID, so two generated slides never share a field id.
            var field = new Field(){ Id = $"{Guid.NewGuid():B}", Type= "slidenum" };
            var runProperties = new RunProperties()
            {
                Kumimoji = true,
                Language = "ja-JP",
                AlternativeLanguage = "en-US"
            };
            // This attribute is set through SetAttribute with an empty namespace, so it is written
            // unprefixed with the value "0".
            runProperties.SetAttribute(new OpenXmlAttribute("", "smtClean", "", "0" ));
            // The caller's text is what appears until a renderer refreshes the field; for slideNum
            // "3" the stored run text is "3".
            var text = new Text() { Text = slideNum };
            field.Append(runProperties);
            field.Append(text);
            // Here Japanese is the primary language and English the alternative, which is the
            // reverse of the notes body paragraph.
            var endParagraphRunProperties2 = new EndParagraphRunProperties()
            {
                Kumimoji = true,
                Language = "ja-JP",
                AlternativeLanguage = "en-US"
            };
            paragraph2.Append(field);
            paragraph2.Append(endParagraphRunProperties2);
            textBody2.Append(bodyProperties2);
            textBody2.Append(listStyle2);
            textBody2.Append(paragraph2);
            shape.Append(nonVisualShapeProperties4);
            shape.Append(shapeProperties4);
            shape.Append(textBody2);
            return shape;
        }

        /// <summary>
        /// Fills four random bytes and reinterprets them as an unsigned integer, so any value from
        /// 0 to 4294967295 can result. A new Random instance is created on every call.
        /// </summary>
        private static UInt32Value GetUInt32Value()
        {
            var random = new Random();
            var bytes = new byte[4];
            random.NextBytes(bytes);
            return BitConverter.ToUInt32(bytes, 0);
        }
    }
}
