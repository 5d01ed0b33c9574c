/*
 * Model node types for converted documents. A section holds chapters, and a paragraph holds
 * content items in reading order, remembering the XPath it was created from. Shape and text items
 * are the content kinds defined here, and a shape wraps the state collected while it was open.
 */
using Cydevex.Extensions.Collections.ObjectModel;

namespace Cydevex.Documents.Docx.ModelConversion;

public sealed class DocxParagraphModel
{
    public string XPath { get; }

    public ObservableList<DocxContentModel> Children { get; } = new();

    public DocxParagraphModel(string xPath)
    {
        XPath = xPath;
    }
}

public sealed class DocxSectionModel
{
    public ObservableList<DocxChapterModel> Children { get; } = new();
}

public sealed class DocxShapeModel : DocxContentModel
{
    public DocxShapeModel(ShapeState state)
    {
        State = state;
    }

    public ShapeState State { get; init; }
}

public sealed class DocxTextModel : DocxContentModel
{
    public DocxTextModel(string text)
    {
        Text = text;
    }

    public string Text { get; init; }
}
