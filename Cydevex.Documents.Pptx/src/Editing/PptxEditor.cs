/*
 * Extension methods that edit an open PresentationDocument in place: they rewrite or create slide
 * notes, replace paragraph text in shapes, graphic frames and group shapes, and embed media parts.
 * Each public edit first resolves the slide part by index or slide id and returns false after
 * logging when the slide or the target element is missing. The target's paragraphs and runs are
 * then rewritten in place, and the slide is saved. Text replacement pairs the i-th input string
 * with the i-th paragraph and keeps the existing runs and paragraph markup. Notes either reuse the
 * first body shape or get a newly built body placeholder. Changes reach the underlying stream
 * through Save.
 */
namespace Cydevex.Documents.Pptx.Editing;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;
using Extensions;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Logging;
using Types;
using Path = System.IO.Path;
using Text = DocumentFormat.OpenXml.Drawing.Text;
using Shape = DocumentFormat.OpenXml.Presentation.Shape;
using GraphicFrame = DocumentFormat.OpenXml.Presentation.GraphicFrame;
using GroupShape = DocumentFormat.OpenXml.Presentation.GroupShape;
using TextBody = DocumentFormat.OpenXml.Presentation.TextBody;
using NonVisualShapeProperties = DocumentFormat.OpenXml.Presentation.NonVisualShapeProperties;
using NonVisualDrawingProperties = DocumentFormat.OpenXml.Presentation.NonVisualDrawingProperties;
using NonVisualShapeDrawingProperties = DocumentFormat.OpenXml.Presentation.NonVisualShapeDrawingProperties;
using ShapeProperties = DocumentFormat.OpenXml.Presentation.ShapeProperties;

public static partial class PptxEditor
{
    /// <summary>
    /// One logger shared by every method in the class; each call site goes through OnError,
    /// OnInformation or OnDebug with a null-conditional call, so nothing is logged when those
    /// return null.
    /// </summary>
    private static readonly ILogger Logger = LogManager.CreateLogger(nameof(PptxEditor));

    /// <summary>
    ///     行われたすべての変更をストリームに保存します
    /// </summary>
    /// <param name="pptx"></param>
    /// <exception cref="Exception"></exception>
    public static void Save(this PresentationDocument pptx)
    {
        // Failures are logged and then rethrown with throw; so the caller still gets the exception
        // and its original stack trace.
        try
        {
            pptx.Save();
        }
        catch (Exception e)
        {
            Logger.OnError()?.LogError(e, $"");
            throw;
        }
    }

    /// <summary>
    ///     特定のスライドの NOTE を編集する
    /// </summary>
    /// <param name="pptx"></param>
    /// <param name="index"></param>
    /// <param name="text"></param>
    public static bool EditNote(this PresentationDocument pptx, int index, string text)
    {
        // The variable holds the slide part despite its name; a null result means no slide at this
        // index, and false is returned before anything is touched.
        var presentationPart = pptx.GetSlideByIndex(index);
        if (presentationPart == null)
        {
            Logger.OnError()?.LogError("slide with index {0} not found.", index);
            return false;
        }

        // A slide with no notes part gets a fresh notes slide before any body shape is looked up,
        // so the code below can dereference NotesSlidePart without a null check.
        if (presentationPart.NotesSlidePart == null)
        {
            Logger.OnInformation()?.LogInformation("Slide Note Part Not Found. Create.");
            var part = presentationPart.AddNewPart<NotesSlidePart>();
            // The generator receives the one-based slide number as a string, so index 0 produces
            // "1".
            part.NotesSlide = NoteGenerator.GenerateNotesSlide((index + 1).ToString());
            part.NotesSlide.Save();
        }

        // Materialised once so the emptiness test and RewriteNote work on the same set of shapes.
        var noteBodyShapes = presentationPart.GetNoteBodyShapes().ToArray();
        if (noteBodyShapes.Any())
        {
            Logger.OnInformation()?.LogInformation("Slide Note Rewrite with {0}.", text);
            RewriteNote(noteBodyShapes, text);
        }
        else
        {
            Logger.OnInformation()?.LogInformation("Slide Note Body Shapes Not Found. Create.");
            // Any missing CommonSlideData and ShapeTree are created before the new body shape is
            // appended, so a bare notes slide can still take a body.
            presentationPart.NotesSlidePart.NotesSlide.CommonSlideData ??= new CommonSlideData();
            presentationPart.NotesSlidePart.NotesSlide.CommonSlideData.ShapeTree ??= new ShapeTree();
            var body = CreateNoteBody(text);
            presentationPart.NotesSlidePart.NotesSlide.CommonSlideData.ShapeTree.Append(body);
        }

        presentationPart.Slide.Save();
        return true;
    }

    /// <summary>
    ///     特定のスライドの NOTE を編集する
    /// </summary>
    /// <param name="pptx"></param>
    /// <param name="slideId"></param>
    /// <param name="text"></param>
    public static bool EditNote(this PresentationDocument pptx, uint slideId, string text)
    {
        // Same flow as the index overload, but the slide is found by slide id, and the position
        // used to number a new notes slide comes from GetSlideIndex.
        var presentationPart = pptx.GetSlidePartById(slideId);
        if (presentationPart == null)
        {
            Logger.OnError()?.LogError("slide with slide id {0} not found.", slideId);
            return false;
        }


        // The index is looked up only after the slide is known to exist and is used only when a
        // notes part has to be generated.
        var index = pptx.GetSlideIndex(slideId);
        if (presentationPart.NotesSlidePart == null)
        {
            Logger.OnInformation()?.LogInformation("Slide Note Part Not Found. Create.");
            var part = presentationPart.AddNewPart<NotesSlidePart>();
            part.NotesSlide = NoteGenerator.GenerateNotesSlide((index + 1).ToString());
            part.NotesSlide.Save();
        }

        var noteBodyShapes = presentationPart.GetNoteBodyShapes().ToArray();
        if (noteBodyShapes.Any())
        {
            Logger.OnInformation()?.LogInformation("Slide Note Rewrite with {0}.", text);
            RewriteNote(noteBodyShapes, text);
        }
        else
        {
            Logger.OnInformation()?.LogInformation("Slide Note Body Shapes Not Found. Create.");
            presentationPart.NotesSlidePart.NotesSlide.CommonSlideData ??= new CommonSlideData();
            presentationPart.NotesSlidePart.NotesSlide.CommonSlideData.ShapeTree ??= new ShapeTree();
            var body = CreateNoteBody(text);
            presentationPart.NotesSlidePart.NotesSlide.CommonSlideData.ShapeTree.Append(body);
        }

        presentationPart.Slide.Save();
        return true;
    }

    /// <summary>
    ///     特定スライドの特定シェイプ内の テキスト を変更する
    /// </summary>
    /// <param name="pptx"></param>
    /// <param name="slideId"></param>
    /// <param name="shapeId"></param>
    /// <param name="texts"></param>
    public static bool EditShapeText(this PresentationDocument pptx, uint slideId, uint shapeId,
        IReadOnlyList<string> texts)
    {
        var presentationPart = pptx.GetSlidePartById(slideId);
        if (presentationPart == null)
        {
            Logger.OnError()?.LogError("slide with slide id {0} not found.", slideId);
            return false;
        }

        // Only the shape whose id equals shapeId is edited; with no match, false is returned and
        // the slide is not saved.
        var shape = presentationPart.GetSlideShape(shapeId);
        if (shape == null)
        {
            Logger.OnError()?.LogError("shape with shape id {0} not found.", shapeId);
            return false;
        }

        // The texts are joined with ToLines only for the log message; ReplaceText receives the
        // original list.
        Logger.OnInformation()?.LogInformation("Shape Text Replace with {0}.", texts.ToLines());
        ReplaceText(shape, texts);

        presentationPart.Slide.Save();
        return true;
    }

    /// <summary>
    ///     特定スライドの特定シェイプ内の テキスト を変更する
    /// </summary>
    /// <param name="pptx"></param>
    /// <param name="slideId"></param>
    /// <param name="slideShape"></param>
    public static bool EditShapeText(this PresentationDocument pptx, uint slideId, ShapeInfo slideShape)
    {
        var presentationPart = pptx.GetSlidePartById(slideId);
        if (presentationPart == null)
        {
            Logger.OnError()?.LogError("slide with slide id {0} not found.", slideId);
            return false;
        }

        // A ShapeInfo without an id cannot be matched to a shape, so it returns false without
        // logging.
        if (slideShape.Id == null) return false;

        var shape = presentationPart.GetSlideShape(slideShape.Id.Value);
        if (shape == null)
        {
            Logger.OnError()?.LogError("shape with shape id {0} not found.", slideShape.Id);
            return false;
        }

        // Unlike the list overload, this one logs the replacement text at debug level.
        Logger.OnDebug()?.LogDebug("Shape Text Replace with {0}.", slideShape.Texts.ToLines());
        ReplaceText(shape, slideShape.Texts);

        presentationPart.Slide.Save();
        return true;
    }

    /// <summary>
    /// Finds the first graphic frame whose Id() matches the descriptor, so when ids repeat only the
    /// earliest frame in GetGraphicFrames order is changed.
    /// </summary>
    public static bool EditGraphicFrameText(this PresentationDocument pptx, uint slideId,
        GraphicFrameInfo graphicFrame)
    {
        var presentationPart = pptx.GetSlidePartById(slideId);
        if (presentationPart == null)
        {
            Logger.OnError()?.LogError("slide with slide id {0} not found.", slideId);
            return false;
        }

        var frame = presentationPart.GetGraphicFrames().FirstOrDefault(x => x.Id() == graphicFrame.Id);
        if (frame == null)
        {
            Logger.OnError()?.LogError("Graphic Frame with id {0} not found.", graphicFrame.Id);
            return false;
        }

        Logger.OnDebug()?.LogDebug("Graphic Frame Replace with {0}.", graphicFrame.Texts.ToLines());
        ReplaceText(frame, graphicFrame);

        presentationPart.Slide.Save();
        return true;
    }

    /// <summary>
    /// Looks up the group shape by id and hands the whole descriptor to the recursive group
    /// ReplaceText, which walks the inner descriptors.
    /// </summary>
    public static bool EditSlideGroupShapeText(this PresentationDocument pptx, uint slideId, GroupShapeInfo groupShape)
    {
        var presentationPart = pptx.GetSlidePartById(slideId);
        if (presentationPart == null)
        {
            Logger.OnError()?.LogError("slide with slide id {0} not found.", slideId);
            return false;
        }

        var shape = presentationPart.GetGroupShapes().FirstOrDefault(x => x.Id() == groupShape.Id);
        if (shape == null)
        {
            Logger.OnError()?.LogError("Group Shape with id {0} not found.", groupShape.Id);
            return false;
        }

        ReplaceText(shape, groupShape);
        presentationPart.Slide.Save();
        return true;
    }

    #region ShapeText

    /// <summary>
    ///     シェイプ内のテキストを置き換えます。
    ///     The start and end tags of paragraphs are preserved.
    /// </summary>
    /// <param name="shape"></param>
    /// <param name="enumerable"></param>
    private static void ReplaceText(Shape? shape, IEnumerable<string> enumerable)
    {
        // A null shape, as the group overload passes when no child matched, or a shape with no
        // text body is logged and skipped without throwing.
        if (shape?.TextBody == null)
        {
            Logger.OnError()?.LogError("Shape TextBody is null.");
            return;
        }

        // Any exception during replacement is logged and swallowed, so the public caller still
        // saves the slide and returns true.
        try
        {
            // テキストボックスは複数の段落を持つ
            var paragraphs = shape.TextBody?.Elements<Paragraph>().ToArray();
            // Reuses the sequence when it is already an array; otherwise it is copied once, so it
            // is enumerated only a single time.
            var texts = enumerable as string[] ?? enumerable.ToArray();
            // A count mismatch is only logged. With 3 paragraphs and 2 texts, the first two
            // paragraphs are rewritten and the third keeps its text; with 2 paragraphs and 3
            // texts, the third text is dropped.
            if (paragraphs!.Length != texts.Length)
                Logger.OnInformation()
                    ?.LogInformation($"paragraphs.Length ({paragraphs.Length}) != texts.Count ({texts.Length})");

            // Iteration stops at the smaller count, so no paragraphs are added and none are
            // removed.
            for (int min = Math.Min(paragraphs.Length, texts.Length), i = 0; i < min; i++)
            {
                var paragraph = paragraphs[i];
                var text = "";

                if (i < texts.Length)
                    text = texts[i];

                ReplaceParagraphText(paragraph, text);
            }
        }
        catch (Exception e)
        {
            Logger.OnError()?.LogError(e, "");
        }
    }

    /// <summary>
    ///     グラフィックスフレーム内のテキストを置き換えます。
    /// </summary>
    /// <param name="target"></param>
    /// <param name="graphicFrame"></param>
    private static void ReplaceText(GraphicFrame target, GraphicFrameInfo graphicFrame)
    {
        try
        {
            // Same pairing rule as the shape overload: each text goes to the paragraph at its
            // position, and surplus paragraphs or texts are left alone.
            var texts = graphicFrame.Texts as string[] ?? graphicFrame.Texts.ToArray();
            // The paragraphs come from GetDescendantsParagraph in the order it yields them, so the
            // descriptor's texts must follow that same order.
            var paragraphs = target.GetDescendantsParagraph().ToList();
            if (paragraphs.Count != texts.Length)
                Logger.OnInformation()
                    ?.LogInformation($"paragraphs.Count ({paragraphs.Count}) != graphicFrame.Texts.Count ({texts.Length})");


            for (int min = Math.Min(paragraphs.Count, texts.Length), i = 0; i < min; i++)
            {
                var paragraph = paragraphs[i];
                var text = texts[i];

                ReplaceParagraphText(paragraph, text);
            }
        }
        catch (Exception e)
        {
            Logger.OnError()?.LogError(e, "");
        }
    }


    /// <summary>
    ///     グループシェイプ内のテキストを置き換えます。
    ///     Each inner shape is found among the group's direct children by its id.
    /// </summary>
    /// <param name="target"></param>
    /// <param name="groupShape"></param>
    private static void ReplaceText(GroupShape target, GroupShapeInfo groupShape)
    {
        // Only the group's direct children are searched; deeper levels are reached by recursing
        // through nested GroupShapeInfo entries.
        var children = target.GroupShapeChildren().ToArray();
        foreach (var inner in groupShape.InnerShapes)
        {
            switch (inner)
            {
                // A shape descriptor is always dispatched, even when no child matches; the null
                // then reaches the Shape overload, which logs and returns.
                case ShapeInfo shapeInfo:
                    ReplaceText(children.OfType<Shape>().FirstOrDefault(x => x.Id() == shapeInfo.Id), shapeInfo.Texts);
                    break;
                // Frames and nested groups are dispatched only when a matching child exists;
                // otherwise they fall through to the default branch and are logged as not
                // replaced.
                case GraphicFrameInfo frameInfo when children.OfType<GraphicFrame>().FirstOrDefault(x => x.Id() == frameInfo.Id) is { } frame:
                    ReplaceText(frame, frameInfo);
                    break;
                case GroupShapeInfo groupInfo when children.OfType<GroupShape>().FirstOrDefault(x => x.Id() == groupInfo.Id) is { } group:
                    ReplaceText(group, groupInfo);
                    break;
                default:
                    Logger.OnInformation()?.LogInformation("Inner shape with id {0} not replaced.", inner.Id);
                    break;
            }
        }
    }

    /// <summary>
    /// The first run receives the whole string and every later run is emptied, so the first run's
    /// formatting carries the text. With runs A, B and C and text "x", A becomes "x" and B and C
    /// become empty. A paragraph with no runs is left unchanged.
    /// </summary>
    private static void ReplaceParagraphText(Paragraph para, string text)
    {
        var first = true;
        foreach (var each in para.Elements<Run>())
        {
            // A run without a text element gets a new one, so assigning Text.Text below cannot hit
            // null.
            each.Text ??= new Text();

            if (first)
            {
                each.Text.Text = text;
                first = false;
            }
            else
            {
                each.Text.Text = "";
            }
        }
    }

    #endregion

    #region NOTE

    /// <summary>
    ///     ノートを書きえる
    /// </summary>
    /// <param name="noteBodyShapes"></param>
    /// <param name="text"></param>
    private static void RewriteNote(Shape[] noteBodyShapes, string text)
    {
        // The first body shape is kept and its content is replaced; all other body shapes are
        // removed, so exactly one note body remains.
        var noteBodyShape = noteBodyShapes.First();
        var restNoteBodyShapes = noteBodyShapes.Skip(1);

        if (noteBodyShape.TextBody == null)
        {
            Logger.OnInformation()?.LogInformation("TextBody is null. Create.");
            // In a new text body, body properties and list style are appended ahead of any
            // paragraph, following the order the DrawingML text body schema requires.
            noteBodyShape.TextBody = new TextBody();
            noteBodyShape.TextBody.Append(new BodyProperties(), new ListStyle());
        }

        // Paragraphs are copied to an array before removal so the live child list is not changed
        // while it is being enumerated.
        foreach (var paragraph in noteBodyShape.TextBody.Elements<Paragraph>().ToArray()) paragraph.Remove();
        var newParagraph = CreateParagraph(text);
        noteBodyShape.TextBody.Append(newParagraph);

        foreach (var each in restNoteBodyShapes) each.Remove();
    }

    /// <summary>
    ///     新規ノートボディを作成します。
    /// </summary>
    /// <param name="text"></param>
    private static Shape CreateNoteBody(string text)
    {
        // Builds a notes body placeholder from scratch for notes slides that have none, holding a
        // single paragraph with the given text.
        var shape = new Shape();

        var nonVisualShapeProperties = new NonVisualShapeProperties();
        // The drawing id is fixed at 3 for every body this creates.
        var nonVisualDrawingProperties = new NonVisualDrawingProperties()
        {
            Id = 3U,
            Name = "ノート プレースホルダー 2"
        };
        var nonVisualShapeDrawingProperties = new NonVisualShapeDrawingProperties();
        nonVisualShapeDrawingProperties.Append(new ShapeLocks()
        {
            NoGrouping = true
        });

        var applicationNonVisualDrawingProperties = new ApplicationNonVisualDrawingProperties();
        // Marks the shape as the body placeholder with index 1, so its placement comes from the
        // placeholder rather than from the shape.
        applicationNonVisualDrawingProperties.Append(new PlaceholderShape()
        {
            Type = PlaceholderValues.Body,
            Index = 1U
        });

        nonVisualShapeProperties.Append(nonVisualDrawingProperties);
        nonVisualShapeProperties.Append(nonVisualShapeDrawingProperties);
        nonVisualShapeProperties.Append(applicationNonVisualDrawingProperties);

        // Left empty, so the shape carries no position, size or geometry of its own.
        var shapeProperties = new ShapeProperties();

        var textBody = new TextBody();
        var bodyProperties = new BodyProperties();
        var listStyle = new ListStyle();
        var paragraph = CreateParagraph(text);
        // Appended in schema order (body properties, list style, then the paragraph); reordering
        // these would produce invalid markup.
        textBody.Append(bodyProperties);
        textBody.Append(listStyle);
        textBody.Append(paragraph);

        shape.Append(nonVisualShapeProperties);
        shape.Append(shapeProperties);
        shape.Append(textBody);

        return shape;
    }


    /// <summary>
    ///     段落を作ります
    /// </summary>
    /// <param name="text"></param>
    private static Paragraph CreateParagraph(string text)
    {
        var paragraph = new Paragraph();
        // The children are appended in the order they are yielded, which puts the run before the
        // end-of-paragraph properties.
        foreach (var children in CreateParagraphChildren(text)) paragraph.Append(children);
        return paragraph;
    }


    /// <summary>
    /// Lazily yields one run holding the whole string, then end-paragraph run properties, which
    /// must come last inside a paragraph.
    /// </summary>
    private static IEnumerable<OpenXmlElement> CreateParagraphChildren(string text)
    {
        var runProperties = new RunProperties();
        runProperties.Kumimoji = true;
        // The run uses ja-JP as its language and en-US as the alternative; the end-of-paragraph
        // properties below use the same pair reversed.
        runProperties.Language = "ja-JP";
        runProperties.AlternativeLanguage = "en-US";
        runProperties.Dirty = false;

        var textObj = new Text();
        textObj.Text = text;
        var run = new Run();
        run.Append(runProperties);
        run.Append(textObj);

        yield return run;

        var endParagraphRunProperties = new EndParagraphRunProperties();
        endParagraphRunProperties.Kumimoji = true;
        endParagraphRunProperties.Language = "en-US";
        endParagraphRunProperties.AlternativeLanguage = "ja-JP";
        endParagraphRunProperties.Dirty = false;

        yield return endParagraphRunProperties;
    }

    #endregion

    #region Media

    /// <summary>
    ///     埋め込む
    /// </summary>
    /// <param name="pptx"></param>
    /// <param name="mime"></param>
    /// <param name="extension"></param>
    /// <param name="stream"></param>
    private static MediaDataPart EmbedMediaData(PresentationDocument pptx, string mime, string extension, Stream stream)
    {
        // Creates a new media part in the package and fills it from the stream; no slide
        // relationship to it is made here.
        var media = pptx.CreateMediaDataPart(mime, extension);
        media.FeedData(stream);
        return media;
    }

    /// <summary>
    ///     PNGを埋め込む
    /// </summary>
    /// <param name="pptx"></param>
    /// <param name="png"></param>
    private static MediaDataPart EmbedPngData(PresentationDocument pptx, Stream png)
    {
        // Fixes the MIME type and extension for PNG data and returns the new part so a caller can
        // reference it.
        return EmbedMediaData(pptx, "image/png", ".png", png);
    }

    #endregion
}
