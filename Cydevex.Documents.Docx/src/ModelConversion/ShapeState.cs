/*
 * Collects a shape's content as a list of paragraph models. Text, images, fields and nested shapes
 * are always added to the most recently created paragraph. NewParagraph must therefore run before
 * any append, or the Guard check throws.
 */
using CommunityToolkit.Diagnostics;
using Cydevex.Documents.Docx.FieldComplex;
using Cydevex.Extensions.Collections.ObjectModel;

namespace Cydevex.Documents.Docx.ModelConversion;

public sealed class ShapeState
{
    public ObservableList<DocxParagraphModel> Children { get; } = new ObservableList<DocxParagraphModel>();

    /// <summary>
    /// Each call starts a new paragraph, and every later append goes into it.
    /// </summary>
    public void NewParagraph(string xPath)
    {
        var newParagraph = new DocxParagraphModel(xPath);

        Children.Add(newParagraph);
    }

    public void AppendText(string str)
    {
        var container = GetContainer();
        // Guard throws here if no paragraph has been created yet.
        Guard.IsNotNull(container);

        var newText = new DocxTextModel(str);

        container.Children.Add(newText);
    }

    public void AppendImage(string imagePath, string description)
    {
        var container = GetContainer();
        Guard.IsNotNull(container);

        var newImage = new DocxImageModel(imagePath, description);

        container.Children.Add(newImage);
    }

    public void AppendField(FieldComplexState state)
    {
        // The field model is built before the container check, so it is still constructed when the
        // check throws.
        var newField = new DocxFieldModel(state);
        var container = GetContainer();
        Guard.IsNotNull(container);

        container.Children.Add(newField);
    }

    public void AppendShape(ShapeState shapeState)
    {
        // The nested shape's own paragraphs go into the model of the current paragraph.
        var newShape = new DocxShapeModel(shapeState);

        var container = GetContainer();
        Guard.IsNotNull(container);

        container.Children.Add(newShape);
    }

    /// <summary>
    /// The current container is the last paragraph, or null when the list is empty.
    /// </summary>
    private DocxParagraphModel? GetContainer()
    {
        return Children.LastOrDefault();
    }
}
