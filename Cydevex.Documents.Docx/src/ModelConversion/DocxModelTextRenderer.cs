/*
 * Turns the converted model into plain text by walking document, sections, chapters and paragraphs
 * in order and writing each leaf to a TextWriter. Text runs are always written. Image
 * descriptions, shape text boxes, field text and paragraph line breaks each depend on their own
 * flag in the rendering options.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Cysharp.Text;

namespace Cydevex.Documents.Docx.ModelConversion;

public static class DocxModelTextRenderer
{
    public static void WriteTo(this DocxDocumentModel documentModel, TextWriter textWriter,
        DocxModelTextRenderingOptions options)
    {
        foreach (var child in documentModel.Children) child.WriteTo(textWriter, options);
    }

    public static void WriteTo(this DocxSectionModel section, TextWriter textWriter,
        DocxModelTextRenderingOptions options)
    {
        foreach (var child in section.Children) child.WriteTo(textWriter, options);
    }

    public static void WriteTo(this DocxChapterModel chapter, TextWriter textWriter,
        DocxModelTextRenderingOptions options)
    {
        foreach (var child in chapter.Children) child.WriteTo(textWriter, options);
    }

    public static void WriteTo(this DocxParagraphModel paragraph, TextWriter textWriter,
        DocxModelTextRenderingOptions options)
    {
        // Children are checked against four content types, and a child matching none of them
        // writes nothing.
        foreach (var child in paragraph.Children)
        {
            if (child is DocxTextModel text)
                text.WriteTo(textWriter, options);
            else if (child is DocxImageModel image)
                image.WriteTo(textWriter, options);
            else if (child is DocxShapeModel shape)
                shape.WriteTo(textWriter, options);
            else if (child is DocxFieldModel field) field.WriteTo(textWriter, options);
        }

        // The line break follows the paragraph's content, so with the flag off the text of
        // consecutive paragraphs runs together.
        if (options.PrintParagraphBreak) textWriter.WriteLine();
    }

    public static void WriteTo(this DocxTextModel text, TextWriter textWriter,
        DocxModelTextRenderingOptions options)
    {
        textWriter.Write(text.Text);
    }

    public static void WriteTo(this DocxImageModel model, TextWriter textWriter,
        DocxModelTextRenderingOptions options)
    {
        // An image without a description writes nothing even when the option is on.
        if (options.PrintImageDescription && model.Description != null) textWriter.Write(model.Description);
    }

    public static void WriteTo(this DocxShapeModel model, TextWriter textWriter,
        DocxModelTextRenderingOptions options)
    {
        if (options.PrintShapeTextBox)

            foreach (var child in model.State.Children)
                child.WriteTo(textWriter, options);
    }

    public static void WriteTo(this DocxFieldModel model, TextWriter textWriter,
        DocxModelTextRenderingOptions options)
    {
        if (options.PrintField)
            if (model.State.GetText() is { } text)
                textWriter.Write(text);
    }
}
