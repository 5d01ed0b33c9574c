/*
 * Replaces the speaker-notes text of a slide, creating the notes slide part and a body placeholder
 * shape when they are missing. The slide is found by index, or by slide id that is converted to an
 * index first. The whole text goes into one paragraph with one run, and the notes slide is saved
 * before true is returned. A slide that cannot be found is logged and reported as false instead of
 * throwing.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;
using Cydevex.Documents.Pptx.Extensions;
using Cydevex.Extensions;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Logging;
using ZLogger;
using Text = DocumentFormat.OpenXml.Drawing.Text;
using Shape = DocumentFormat.OpenXml.Presentation.Shape;
using TextBody = DocumentFormat.OpenXml.Presentation.TextBody;
using NonVisualShapeProperties = DocumentFormat.OpenXml.Presentation.NonVisualShapeProperties;
using NonVisualDrawingProperties = DocumentFormat.OpenXml.Presentation.NonVisualDrawingProperties;
using NonVisualShapeDrawingProperties = DocumentFormat.OpenXml.Presentation.NonVisualShapeDrawingProperties;
using ShapeProperties = DocumentFormat.OpenXml.Presentation.ShapeProperties;

namespace Cydevex.Documents.Pptx.Editing;

public static partial class PresentationDocumentEditingExtensions
{
    public static bool EditNote(this PresentationDocument pptx, int index, string text)
    {
        var slidePart = pptx.GetSlideByIndex(index);
        if (slidePart == null)
        {
            StaticLogger.OnError()?.ZLogError($"slide with index {index} not found.");
            return false;
        }

        if (slidePart.NotesSlidePart == null)
        {
            StaticLogger.OnInformation()?.ZLogInformation($"Slide Note Part Not Found. Create.");

            var notesSlidePart = slidePart.AddNewPart<NotesSlidePart>();
            // The notes slide is generated from the index plus one as text and saved at once, so
            // the new part has content before it is read again below.
            notesSlidePart.NotesSlide = NoteGenerator.GenerateNotesSlide((index + 1).ToString());
            notesSlidePart.NotesSlide.Save();
        }

        // The slide's notes part is read again after the possible creation, and the method stops
        // with false if it is still missing.
        var notesSlidePart1 = slidePart.NotesSlidePart;
        if (notesSlidePart1 == null)
        {
            StaticLogger.OnError()?.ZLogError($"slide with index {index} has no NotesSlidePart.");
            return false;
        }

        var noteBodyShapes = slidePart.GetNoteBodyShapes().ToArray();

        // When body shapes exist, the first one gets the text and the others are deleted.
        // Otherwise a new body shape is added to the notes shape tree, which is created first if
        // needed.
        if (noteBodyShapes.Any())
        {
            StaticLogger.OnInformation()?.ZLogInformation($"Slide Note Rewrite with {text}.");
            RewriteNote(noteBodyShapes, text);
        }
        else
        {
            StaticLogger.OnInformation()?.ZLogInformation($"Slide Note Body Shapes Not Found. Create.");

            slidePart.NotesSlidePart.NotesSlide.CommonSlideData ??= new CommonSlideData();
            slidePart.NotesSlidePart.NotesSlide.CommonSlideData.ShapeTree ??= new ShapeTree();

            var textBody = CreateNoteBody(text);
            slidePart.NotesSlidePart.NotesSlide.CommonSlideData.ShapeTree
                .Append(EnumerableEx.Return(textBody));
        }

        notesSlidePart1.NotesSlide.Save();

        return true;
    }

    public static bool EditNote(this PresentationDocument pptx, uint slideId, string text)
    {
        var slidePart = pptx.GetSlidePartById(slideId);
        if (slidePart == null)
        {
            StaticLogger.OnError()?.ZLogError($"slide with slide id {slideId} not found.");
            return false;
        }

        // The id is only checked here and then turned into an index, so the overload above looks
        // up the slide a second time.
        var index = pptx.GetSlideIndex(slideId);
        return EditNote(pptx, index, text);
    }

    /// <summary>
    /// Keeps only the first body shape. All of its paragraphs are replaced by one paragraph holding
    /// the whole text, and any other body shapes are removed.
    /// </summary>
    private static void RewriteNote(Shape[] noteBodyShapes, string text)
    {
        var noteBodyShape = noteBodyShapes.First();
        var othersSHapes = noteBodyShapes.Skip(1);

        if (noteBodyShape.TextBody == null)
        {
            StaticLogger.OnInformation()?.ZLogInformation($"TextBody is null. Create.");

            // A new text body gets body properties and a list style first, because its paragraphs
            // must follow those elements in the schema.
            noteBodyShape.TextBody = new TextBody();
            noteBodyShape.TextBody.Append(
                new BodyProperties(),
                new ListStyle()
            );
        }

        // ToArray takes a snapshot, so removing paragraphs does not change the sequence being
        // enumerated.
        foreach (var paragraph in noteBodyShape.TextBody.Elements<Paragraph>().ToArray()) paragraph.Remove();
        var createNoteBodyParagraph = CreateParagraph(text);
        noteBodyShape.TextBody.Append(EnumerableEx.Return(createNoteBodyParagraph));

        foreach (var otherShape in othersSHapes) otherShape.Remove();
    }

    /// <summary>
    /// Builds a notes body placeholder shape with a fixed drawing id of 3. The body type with index
    /// 1 is what links it to the body placeholder of the notes layout.
    /// </summary>
    private static Shape CreateNoteBody(string text)
    {
        var shape = new Shape();

        var nonVisualShapeProperties = new NonVisualShapeProperties();
        var nonVisualDrawingProperties = new NonVisualDrawingProperties
        {
            Id = 3U,
            Name = "ノート プレースホルダー 2"
        };
        var nonVisualShapeDrawingProperties = new NonVisualShapeDrawingProperties();
        var shapeLocks = new DocumentFormat.OpenXml.Drawing.ShapeLocks { NoGrouping = true };
        nonVisualShapeDrawingProperties.Append(shapeLocks);

        var applicationNonVisualDrawingProperties = new ApplicationNonVisualDrawingProperties();
        var placeholderShape = new PlaceholderShape { Type = PlaceholderValues.Body, Index = 1U };
        applicationNonVisualDrawingProperties.Append(placeholderShape);

        nonVisualShapeProperties.Append(nonVisualDrawingProperties);
        nonVisualShapeProperties.Append(nonVisualShapeDrawingProperties);
        nonVisualShapeProperties.Append(applicationNonVisualDrawingProperties);

        var shapeProperties = new ShapeProperties();

        var textBody = new TextBody();
        var bodyProperties = new BodyProperties();
        var listStyle = new ListStyle();
        var paragraph = CreateParagraph(text);

        textBody.Append(bodyProperties);
        textBody.Append(listStyle);
        textBody.Append(paragraph);

        shape.Append(nonVisualShapeProperties);
        shape.Append(shapeProperties);
        shape.Append(textBody);

        return shape;
    }

    private static Paragraph CreateParagraph(string text)
    {
        var paragraph = new Paragraph();

        foreach (var child in CreateParagraphChildren(text))
            paragraph.Append(child);

        return paragraph;
    }

    /// <summary>
    /// Yields one run holding the whole text, followed by end-of-paragraph run properties. The end
    /// properties must come last in a paragraph, and they swap the run's language and alternative
    /// language.
    /// </summary>
    private static IEnumerable<OpenXmlElement> CreateParagraphChildren(string text)
    {
        var run = new Run();

        var runProperties1 = new RunProperties
        {
            Kumimoji = true,
            Language = "ja-JP",
            AlternativeLanguage = "en-US",
            Dirty = false
        };

        var text1 = new Text { Text = text };

        run.Append(runProperties1);
        run.Append(text1);

        var endParagraphRunProperties = new EndParagraphRunProperties
        {
            Kumimoji = true,
            Language = "en-US",
            AlternativeLanguage = "ja-JP",
            Dirty = false
        };

        yield return run;
        yield return endParagraphRunProperties;
    }
}
