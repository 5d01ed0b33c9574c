/*
 * Replaces the text of an existing slide element with new lines, one line per paragraph, and can
 * rescale font sizes to fit the new text. A public entry point dispatches on the kind of shape
 * info to a per-kind edit method. Each one finds the slide and then the target element by id,
 * searching either the whole slide or a supplied element array. It logs and returns false when
 * either is missing, otherwise rewrites the text and saves the slide. Plain shapes use their text
 * body's paragraphs, while the other kinds gather paragraphs from all their descendants. Font
 * scaling compares the display widths of the old and new text and applies one bounded ratio to
 * every rewritten run.
 */
using System.Runtime.InteropServices.JavaScript;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Presentation;
using EastAsianWidthDotNet;
using Cydevex.Documents.Pptx.Extensions;
using Cydevex.Documents.Pptx.Types;
using Cydevex.Extensions;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Logging;
using ZLogger;
using SlideId = DocumentFormat.OpenXml.Presentation.SlideId;
using SlidePart = DocumentFormat.OpenXml.Packaging.SlidePart;
using Text = DocumentFormat.OpenXml.Drawing.Text;
using PresentationDocument = DocumentFormat.OpenXml.Packaging.PresentationDocument;
using Shape = DocumentFormat.OpenXml.Presentation.Shape;
using GraphicFrame = DocumentFormat.OpenXml.Presentation.GraphicFrame;
using GroupShape = DocumentFormat.OpenXml.Presentation.GroupShape;
using ConnectionShape = DocumentFormat.OpenXml.Presentation.ConnectionShape;

namespace Cydevex.Documents.Pptx.Editing;

public static partial class PresentationDocumentEditingExtensions
{
    /// <summary>
    /// Dispatches on the concrete info type; unknown types return false without touching the
    /// document.
    /// </summary>
    public static bool EditShapeText(this PresentationDocument pptx, uint slideId, Cydevex.Documents.Pptx.Types.IShapeInfo slideShape, ShapeTextEditOption option, OpenXmlElement[]? elements = null)
        => slideShape switch
        {
            ShapeInfo shape => EditShapeText(pptx, slideId, shape, option, elements),
            GraphicFrameInfo graphicFrame => EditGraphicFrameText(pptx, slideId, graphicFrame, option, elements),
            GroupShapeInfo groupShape => EditSlideGroupShapeText(pptx, slideId, groupShape, option, elements),
            ConnectionShapeInfo connectionShapeInfo => EditConnectionShapeText(pptx, slideId, connectionShapeInfo, option, elements),
            ContentPartInfo contentPartInfo => EditContentPartText(pptx, slideId, contentPartInfo, option, elements),
            PictureInfo pictureInfo => EditPictureText(pptx, slideId, pictureInfo, option, elements),
            _ => false
        };

    /// <summary>
    /// Edits a plain shape. It returns true once the shape is found and the slide is saved, even if
    /// the text replacement logged an error or skipped paragraphs.
    /// </summary>
    public static bool EditShapeText(this PresentationDocument pptx,
        uint slideId, Cydevex.Documents.Pptx.Types.ShapeInfo slideShape,
        ShapeTextEditOption option,
        OpenXmlElement[]? elements = null)
    {
        var section = pptx.GetSlidePartById(slideId);
        if (section == null)
        {
            StaticLogger.OnError()?.ZLogError($"slide with slide id {slideId} not found.");

            return false;
        }

        // An info with no id cannot match any shape, so this returns false without logging
        // anything.
        if (!slideShape.Id.HasValue) return false;

        // When elements are given only those are searched, which is how group edits stay inside
        // the group's children.
        var loadedShapes = elements?.OfType<Shape>() ?? section.GetShapes();
        // The first shape whose id equals the info's id wins, so with duplicate ids only the
        // earliest in enumeration order is edited.
        var targetShape = loadedShapes.FirstOrDefault(x => x.Id() == slideShape.Id);
        if (targetShape == null)
        {
            StaticLogger.OnError()?.ZLogError($"shape with shape id {slideShape.Id} not found.");

            return false;
        }

        StaticLogger.OnDebug()?.ZLogDebug($"Shape Text Replace with {slideShape.Texts.ToLines()}.");

        // The null-forgiving operator is only a compiler hint here; the null case has already
        // returned above.
        ReplaceShapeText(targetShape!, slideShape, option);

        // Saving writes the changed slide XML back to its part, so every successful edit persists
        // immediately rather than waiting for the document to close.
        section.Slide.Save();

        return true;
    }

    /// <summary>
    /// Same lookup-replace-save flow as plain shapes, but the paragraphs are collected from the
    /// whole frame, so table cells take the texts in document order.
    /// </summary>
    public static bool EditGraphicFrameText(this PresentationDocument pptx,
        uint slideId,
        Cydevex.Documents.Pptx.Types.GraphicFrameInfo graphicFrame,
        ShapeTextEditOption option,
        OpenXmlElement[]? elements = null)
    {
        var section = pptx.GetSlidePartById(slideId);
        if (section == null)
        {
            StaticLogger.OnError()?.ZLogError($"slide with slide id {slideId} not found.");

            return false;
        }

        var loadedGraphicFrames = elements?.OfType<GraphicFrame>() ?? section.GetGraphicFrames();
        var targetGraphicFrame = loadedGraphicFrames.FirstOrDefault(x => x.Id() == graphicFrame.Id);
        if (targetGraphicFrame == null)
        {
            StaticLogger.OnError()?.ZLogError($"Graphic Frame with id {graphicFrame.Id} not found.");

            return false;
        }

        StaticLogger.OnDebug()?.ZLogDebug($"Graphic Frame Replace with {graphicFrame.Texts.ToLines()}.");
        ReplaceOtherTypeShapeText(targetGraphicFrame!, graphicFrame, option);

        section.Slide.Save();

        return true;
    }

    /// <summary>
    /// Edits a group by forwarding each inner shape info to the plain-shape overload. It returns
    /// true whenever the group itself is found, whatever happens to the inner edits.
    /// </summary>
    public static bool EditSlideGroupShapeText(this PresentationDocument pptx,
        uint slideId,
        Cydevex.Documents.Pptx.Types.GroupShapeInfo groupShape,
        ShapeTextEditOption option,
        OpenXmlElement[]? elements = null)
    {
        var section = pptx.GetSlidePartById(slideId);
        if (section == null)
        {
            StaticLogger.OnError()?.ZLogError($"slide with slide id {slideId} not found.");

            return false;
        }

        var loadedGroupShapes = elements?.OfType<GroupShape>() ?? section.GetGroupShapes();
        var targetGroupShape = loadedGroupShapes.FirstOrDefault(x => x.Id() == groupShape.Id);
        if (targetGroupShape == null)
        {
            StaticLogger.OnError()?.ZLogError($"Group Shape with id {groupShape.Id} not found.");

            return false;
        }

        // The group's children are materialised once and passed as the elements array, so each
        // inner lookup is limited to this group instead of the whole slide.
        var loadedShapes = targetGroupShape.GroupShapeChildren().ToArray();

        foreach (var shape in groupShape.InnerShapes)
        {
            // Each inner shape result is ignored, and the slide is saved again by every inner call
            // and once more here.
            EditShapeText(pptx, slideId, shape, option, loadedShapes);
        }

        section.Slide.Save();

        return true;
    }
    /// <summary>
    /// Connection shapes share the descendant-paragraph replacement used for graphic frames.
    /// </summary>
    public static bool EditConnectionShapeText(this PresentationDocument pptx,
        uint slideId, Cydevex.Documents.Pptx.Types.ConnectionShapeInfo connectionShapeInfo,
        ShapeTextEditOption option,
        OpenXmlElement[]? elements = null)
    {
        var section = pptx.GetSlidePartById(slideId);
        if (section == null)
        {
            StaticLogger.OnError()?.ZLogError($"slide with slide id {slideId} not found.");

            return false;
        }

        var loadedConnectionShapes = elements?.OfType<ConnectionShape>() ?? section.GetConnectionShapes();
        var targetConnectionShapes = loadedConnectionShapes.FirstOrDefault(x => x.Id() == connectionShapeInfo.Id);
        if (targetConnectionShapes == null)
        {
            StaticLogger.OnError()?.ZLogError($"Connection Shapes with id {connectionShapeInfo.Id} not found.");

            return false;
        }

        StaticLogger.OnDebug()?.ZLogDebug($"Connection Shapes Replace with {connectionShapeInfo.Texts.ToLines()}.");
        ReplaceOtherTypeShapeText(targetConnectionShapes!, connectionShapeInfo, option);

        section.Slide.Save();

        return true;
    }

    /// <summary>
    /// Content parts follow the same flow as the other non-shape kinds.
    /// </summary>
    public static bool EditContentPartText(this PresentationDocument pptx,
        uint slideId, Cydevex.Documents.Pptx.Types.ContentPartInfo contentPartInfo,
        ShapeTextEditOption option,
        OpenXmlElement[]? elements = null)
    {
        var section = pptx.GetSlidePartById(slideId);
        if (section == null)
        {
            StaticLogger.OnError()?.ZLogError($"slide with slide id {slideId} not found.");

            return false;
        }

        var loadedContentParts = elements?.OfType<ContentPart>() ?? section.GetContentParts();
        var targetContentParts = loadedContentParts.FirstOrDefault(x => x.Id() == contentPartInfo.Id);
        if (targetContentParts == null)
        {
            StaticLogger.OnError()?.ZLogError($"Content Parts with id {contentPartInfo.Id} not found.");

            return false;
        }

        StaticLogger.OnDebug()?.ZLogDebug($"Content Parts Replace with {contentPartInfo.Texts.ToLines()}.");
        ReplaceOtherTypeShapeText(targetContentParts!, contentPartInfo, option);

        section.Slide.Save();

        return true;
    }

    /// <summary>
    /// Pictures are matched by id among the supplied elements or the slide's pictures, then go
    /// through the descendant-paragraph replacement.
    /// </summary>
    public static bool EditPictureText(this PresentationDocument pptx,
        uint slideId, Cydevex.Documents.Pptx.Types.PictureInfo pictureInfo,
        ShapeTextEditOption option,
        OpenXmlElement[]? elements = null)
    {
        var section = pptx.GetSlidePartById(slideId);
        if (section == null)
        {
            StaticLogger.OnError()?.ZLogError($"slide with slide id {slideId} not found.");

            return false;
        }

        // The fully qualified Picture type is needed because both the drawing and presentation
        // namespaces are imported.
        var loadedPictures = elements?.OfType<DocumentFormat.OpenXml.Presentation.Picture>() ?? section.GetPictures();
        var targetPictures = loadedPictures.FirstOrDefault(x => x.Id() == pictureInfo.Id);
        if (targetPictures == null)
        {
            StaticLogger.OnError()?.ZLogError($"Picture with id {pictureInfo.Id} not found.");

            return false;
        }

        StaticLogger.OnDebug()?.ZLogDebug($"Picture Replace with {pictureInfo.Texts.ToLines()}.");
        ReplaceOtherTypeShapeText(targetPictures!, pictureInfo, option);

        section.Slide.Save();

        return true;
    }

    /// <summary>
    /// Rewrites the text body of a plain shape in place, pairing paragraph i with text i.
    /// </summary>
    private static void ReplaceShapeText(Shape shape, Cydevex.Documents.Pptx.Types.IShapeInfo shapeInfo, ShapeTextEditOption option)
    {
        // A shape without a text body has nothing to rewrite; this is logged, but the caller still
        // saves and reports success.
        if (shape.TextBody == null)
        {
            StaticLogger.OnError()?.ZLogError($"Shape TextBody is null.");
            return;
        }

        // Any exception is logged and swallowed. Paragraphs already rewritten before the failure
        // keep their new text.
        try
        {
            // The ratio is taken once from the whole old and new text, so every paragraph in the
            // shape is scaled by the same factor.
            var paragraphs = shape.TextBody.Elements<Paragraph>().ToArray();
            var orginalText = paragraphs.Select(x => x.GetParagraphText()).JoinString();
            var texts = shapeInfo.Texts.ToArray();
            var text = texts.JoinString();
            // The ratio is computed before any run is changed, so it reflects the text that was
            // originally in the shape.
            double fontSizeRatio = GetFontSizeRatio(orginalText, text, option);

            // A count mismatch is only informational; processing continues over the common prefix.
            if (paragraphs.Length != texts.Length)
            {
                StaticLogger.OnInformation()?.ZLogInformation($"paragraphs.Length ({paragraphs.Length}) != texts.Count ({texts.Length})");
            }

            // Extra paragraphs or extra texts beyond the shorter count are left untouched.
            int count = Math.Min(paragraphs.Length, texts.Length);
            for (int i = 0; i < count; i++)
            {
                var paragraph = paragraphs[i];
                string txt = texts[i];

                var runs = paragraph.Elements<Run>().ToArray();

                // A paragraph with no runs is skipped and the next paragraph is processed.
                if (runs.Length == 0) continue;
                var run = runs[0];
                // A run with no text element gets one, so the assignment below always has a
                // target.
                run.Text ??= new Text();
                run.Text.Text = txt;

                if (option.ResizeText)
                {
                    // New run properties start with no font size, so the resolved size then comes
                    // from a fallback level. It is written back on the run itself, which turns an
                    // inherited size into an explicit run size.
                    run.RunProperties ??= new RunProperties();
                    // Font size comes from the run, then the paragraph defaults, then the list
                    // style defaults, taking the first that is set.
                    var defaultFontSize = GetResolvedStyleRunFontSize(run.RunProperties.FontSize,
                        paragraph.ParagraphProperties?.GetFirstChild<DefaultRunProperties>()?.FontSize,
                        shape?.TextBody?.ListStyle?.DefaultParagraphProperties?.GetFirstChild<DefaultRunProperties>()?.FontSize);
                    // When no level defines a size, the run keeps inheriting and is not scaled.
                    if (defaultFontSize.HasValue)
                    {
                        // Example: an inherited size of 2400 with a ratio of 0.5 and shrinking
                        // allowed becomes 1200, unless MinFontSize times 100 is higher.
                        int fontSize = GetFontSize(defaultFontSize.Value, fontSizeRatio, option);
                        run.RunProperties.FontSize = new Int32Value(fontSize);
                    }
                }

                // Only the first run keeps text and formatting; other runs are deleted so their
                // old text does not remain.
                if (runs.Length >= 2)
                {
                    // The range creates a new array, so removing runs from the paragraph does not
                    // disturb this loop.
                    foreach (var run1 in runs[1..])
                    {
                        run1.Remove();
                    }
                }
            }
        }
        catch (Exception e)
        {
            StaticLogger.OnError()?.ZLogError(e, $"{e.Message}");
        }
    }

    /// <summary>
    /// Shared replacement for graphic frames, connection shapes, content parts and pictures. It
    /// works on every descendant paragraph instead of a single text body.
    /// </summary>
    private static void ReplaceOtherTypeShapeText(OpenXmlCompositeElement target, Cydevex.Documents.Pptx.Types.IShapeInfo shapeInfo, ShapeTextEditOption option)
    {
        // As with plain shapes, failures are logged and swallowed, and any partial edits remain.
        try
        {
            var texts = shapeInfo.Texts.ToArray();

            // Paragraphs are collected from all descendants, so table cells feed the same ordered
            // list as texts.
            var paragraphs = target.GetDescendantsParagraph().ToArray();
            if (paragraphs.Length != texts.Length)
            {
                StaticLogger.OnInformation()?.ZLogInformation($"paragraphs.Count ({paragraphs.Length}) != shapeInfo.Texts.Count ({texts.Length})");
            }

            // The ratio uses the concatenated text of all paragraphs, even those beyond the common
            // count that will not be rewritten.
            var orginalText = paragraphs.Select(x => x.GetParagraphText()).JoinString();
            var text = texts.JoinString();
            double fontSizeRatio = GetFontSizeRatio(orginalText, text, option);
            int count = Math.Min(paragraphs.Length, texts.Length);
            for (int i = 0; i < count; i++)
            {
                var paragraph = paragraphs[i];
                string txt = texts[i];

                var runs = paragraph.Elements<Run>().ToArray();
                if (runs.Length == 0) continue;

                var run = runs[0];
                run.Text ??= new Text();
                run.Text.Text = txt;

                if (option.ResizeText)
                {
                    run.RunProperties ??= new RunProperties();
                    // Unlike plain shapes there is no list-style fallback, so runs with no size
                    // set anywhere are not resized.
                    var defaultFontSize = GetResolvedStyleRunFontSize(run.RunProperties.FontSize,
                        paragraph.ParagraphProperties?.GetFirstChild<DefaultRunProperties>()?.FontSize);
                    if (defaultFontSize.HasValue)
                    {
                        int fontSize = GetFontSize(defaultFontSize.Value, fontSizeRatio, option);
                        run.RunProperties.FontSize = new Int32Value(fontSize);
                    }
                }

                if (runs.Length >= 2)
                {
                    foreach (var run1 in runs[1..])
                    {
                        run1.Remove();
                    }
                }
            }
        }
        catch (Exception e)
        {
            StaticLogger.OnError()?.ZLogError(e, $"{e.Message}");
        }
    }

    /// <summary>
    /// Returns the first argument that is non-null and holds a value. For example, (null, 2400,
    /// 1800) gives 2400, and all null gives null.
    /// </summary>
    private static int? GetResolvedStyleRunFontSize(params Int32Value?[] values)
    {
        var result = values.FirstOrDefault(x => x is { HasValue: true });

        return result?.Value;
    }


    /// <summary>
    /// Returns the inverse of the width growth, rounded to two places and clamped: old width 10,
    /// new width 20 gives 0.5, then raised to MinFontResizeRatio if that is larger.
    /// </summary>
    private static double GetFontSizeRatio(string oldText, string newText, ShapeTextEditOption option)
    {
        // With resizing off, the ratio is neutral, so GetFontSize leaves sizes unchanged.
        if (!option.ResizeText) return 1;
        // An empty old or new text gives no basis for comparison, so the size is left as is.
        if (oldText.Length == 0) return 1;
        if (newText.Length == 0) return 1;

        // East Asian wide characters count as width 2, so replacing Latin with Japanese text
        // shrinks more than the character count suggests.
        int newWidth = EastAsianWidthDotNet.StringExtensions.GetWidth(newText, true);
        int oldWidth = EastAsianWidthDotNet.StringExtensions.GetWidth(oldText, true);
        // For example, old text of width 20 and new text of width 15 give 0.75, so the text got
        // narrower and the font may grow.
        double result = Convert.ToDouble(newWidth) / Convert.ToDouble(oldWidth);
        if (result > 1)
        {
            // New text is wider than the old. If shrinking is not allowed, the font keeps its
            // size.
            if (!option.AllowShrink) return 1;
            // Rounding happens before clamping. A width growth of 3 gives 1/3, which rounds to
            // 0.33 and is then raised to MinFontResizeRatio if that is larger.
            return Math.Max(Math.Round(1 / result, 2, MidpointRounding.AwayFromZero), (double)option.MinFontResizeRatio);
        }
        else
        {
            // Equal widths also land here. If expansion is not allowed, the ratio stays at 1.
            if (!option.AllowExpand) return 1;
            // Continuing the 0.75 case: 1/0.75 rounds to 1.33, which is then capped at
            // MaxFontResizeRatio.
            return Math.Min(Math.Round(1 / result, 2, MidpointRounding.AwayFromZero), (double)option.MaxFontResizeRatio);
        }
    }

    /// <summary>
    /// Sizes are in hundredths of a point, hence MaxFontSize and MinFontSize times 100: 1800 at
    /// ratio 0.5 gives 900 unless MinFontSize is above 9.
    /// </summary>
    private static int GetFontSize(int originalFontSize, double fontSizeRatio, ShapeTextEditOption? option)
        => fontSizeRatio == 1 ? originalFontSize : fontSizeRatio switch
        {
            > 1 when option?.AllowExpand == true => originalFontSize
                .Pipe(x => Convert.ToInt32(x * fontSizeRatio))
                .Pipe(x => Math.Min(x, Convert.ToInt32(option!.MaxFontSize * 100))),
            > 1 => originalFontSize,
            < 1 when option?.AllowShrink == true => originalFontSize
                .Pipe(x => Convert.ToInt32(x * fontSizeRatio))
                .Pipe(x => Math.Max(x, Convert.ToInt32(option!.MinFontSize * 100))),
            < 1 => originalFontSize,
            _ => originalFontSize
        };
}
