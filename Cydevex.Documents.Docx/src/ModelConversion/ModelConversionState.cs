/*
 * Collects converted content while a walker visits OpenXML elements, building a section, chapter,
 * paragraph and content tree. The constructor opens one section and one chapter before any element
 * is visited, so a chapter always exists. Text, images, fields and shapes go into the last
 * paragraph of the last chapter unless a shape is open, in which case the innermost open shape
 * receives them. Field characters and shape start/end calls must arrive in matching pairs, because
 * both are tracked on stacks and only outermost completions reach the tree.
 */
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Diagnostics;
using Cysharp.Text;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Cydevex.Documents.Docx.Extensions;
using Cydevex.Documents.Docx.Extensions.OpenXml;
using Cydevex.Documents.Docx.FieldComplex;
using Cydevex.Documents.Docx.Infrastructure;
using Cydevex.Extensions;

namespace Cydevex.Documents.Docx.ModelConversion;

public sealed class ModelConversionState : IWalkerState
{
    private readonly DocxDocumentModel _documentModel = new();

    public ModelConversionState(WordprocessingDocument document, ModelConversionOption option)
    {
        // A null option falls back to the default, so Option is never null afterwards.
        Option = option ?? ModelConversionOption.Default;
        Stack = new Stack<DocumentFormat.OpenXml.OpenXmlElement>();
        LeaveStack = new Stack<(DocumentFormat.OpenXml.OpenXmlElement parent,
            DocumentFormat.OpenXml.OpenXmlElement child)>();
        // Images are cached to disk only when an image directory is configured, and StorageCache
        // stays null otherwise.
        StorageCache = Option.ImageDirectory is { } dir ? new DocxImageReaderStorageCache(document, dir) : null;

        NewSection();
        NewChapter();

        // Seeds the walk stack from the document body, so walking can begin right after
        // construction.
        Stack.PushElementChildren(document.GetBody());
    }

    public DocxImageReaderStorageCache? StorageCache { get; }
    public ModelConversionOption Option { get; }

    public Stack<DocumentFormat.OpenXml.OpenXmlElement> Stack { get; }

    public Stack<(DocumentFormat.OpenXml.OpenXmlElement parent, DocumentFormat.OpenXml.OpenXmlElement child)>
        LeaveStack
    {
        get;
    }

    private Stack<FieldComplexState> FieldStack { get; } = new();

    private Stack<ShapeState> ShapeStack { get; } = new();

    public DocxDocumentModel Build()
    {
        // Returns the live model instance, so calls made after Build still change what the caller
        // holds.
        return _documentModel;
    }

    public void NewSection()
    {
        _documentModel.Children.Add(new DocxSectionModel());
    }

    public void NewChapter(int? level = null, string title = "")
    {
        var container = GetLastSection();
        Guard.IsNotNull(container);
        var newContent = new DocxChapterModel(level, title);
        container.Children.Add(newContent);
    }

    public void NewParagraph(string xPath)
    {
        // While a shape is open the paragraph belongs to that shape and not to the chapter.
        if (ShapeStack.TryPeek(out var shape))
        {
            shape.NewParagraph(xPath);
            return;
        }

        var container = GetLastChapter();
        Guard.IsNotNull(container);
        var newContent = new DocxParagraphModel(xPath);
        container.Children.Add(newContent);
    }

    public void AppendText(string str)
    {
        if (ShapeStack.TryPeek(out var shape))
        {
            shape.AppendText(str);
            return;
        }


        // Requires a paragraph in the current chapter: text appended before any NewParagraph call
        // fails the guard.
        var container = GetTextContainer();
        Guard.IsNotNull(container);
        var text = new DocxTextModel(str);
        container.Children.Add(text);
    }

    public void AppendImage(string imagePath, string? description)
    {
        if (ShapeStack.TryPeek(out var shape))
        {
            shape.AppendImage(imagePath, description);
            return;
        }

        var container = GetImageContainer();
        Guard.IsNotNull(container);
        var image = new DocxImageModel(imagePath, description);
        container.Children.Add(image);
    }

    public void AppendFieldStateValue(string field)
    {
        // Instruction text is ignored when no field is open.
        if (FieldStack.TryPeek(out var state))
        {
            state.AddField(field);
        }
    }

    public void SetFieldState(FieldCharValues values)
    {
        switch (values)
        {
            case FieldCharValues.Begin:
                // Begin opens a field state, and nested fields push further states above the outer
                // one.
                FieldStack.Push(new FieldComplexState());
                break;
            case FieldCharValues.Separate:
            {
                if (FieldStack.TryPeek(out var b))
                {
                    b.Separate();
                }

                break;
            }
            case FieldCharValues.End:
                if (FieldStack.TryPop(out var fieldState))
                {
                    // Only the outermost field is added to the content tree. When a nested field
                    // ends while an outer one is still open, its popped state is not attached
                    // anywhere.
                    if (FieldStack.IsEmpty()) AppendField(fieldState);
                }

                break;
        }
    }

    public void StartShape()
    {
        ShapeStack.Push(new ShapeState());
    }

    public void TryAppendShape()
    {
        if (ShapeStack.TryPop(out var item))
            if (ShapeStack.Count <= 0)
                AppendShape(item);
    }

    private void AppendField(FieldComplexState state)
    {
        if (ShapeStack.TryPeek(out var shape))
        {
            shape.AppendField(state);
            return;
        }

        var docxFieldModel = new DocxFieldModel(state);

        var container = GetFieldContainer();
        Guard.IsNotNull(container);
        container.Children.Add(docxFieldModel);
    }

    private void AppendShape(ShapeState shapeState)
    {
        if (ShapeStack.TryPeek(out var shape))
        {
            shape.AppendShape(shapeState);
            return;
        }

        var docxFieldModel = new DocxShapeModel(shapeState);
        var container = GetShapeContainer();
        Guard.IsNotNull(container);
        container.Children.Add(docxFieldModel);
    }


    private DocxSectionModel? GetLastSection()
    {
        return _documentModel.Children.LastOrDefault();
    }

    private DocxChapterModel? GetLastChapter()
    {
        var lastOrDefault = _documentModel.Children.LastOrDefault();
        // Both levels can be empty, so null propagates and is turned into an exception by the
        // callers' guards.
        return lastOrDefault?.Children.LastOrDefault();
    }

    private DocxParagraphModel? GetTextContainer()
    {
        var lastOrDefault = _documentModel.Children.LastOrDefault();
        // The text, image, field and shape containers all resolve to the same target, which is the
        // last paragraph of the last chapter of the last section.
        return lastOrDefault?.Children.LastOrDefault()?.Children.LastOrDefault();
    }

    private DocxParagraphModel? GetImageContainer()
    {
        var lastOrDefault = _documentModel.Children.LastOrDefault();
        return lastOrDefault?.Children.LastOrDefault()?.Children.LastOrDefault();
    }

    private DocxParagraphModel? GetFieldContainer()
    {
        var lastOrDefault = _documentModel.Children.LastOrDefault();
        return lastOrDefault?.Children.LastOrDefault()?.Children.LastOrDefault();
    }

    private DocxParagraphModel? GetShapeContainer()
    {
        var lastOrDefault = _documentModel.Children.LastOrDefault();
        return lastOrDefault?.Children.LastOrDefault()?.Children.LastOrDefault();
    }
}
