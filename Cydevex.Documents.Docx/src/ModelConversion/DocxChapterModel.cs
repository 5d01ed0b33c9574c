/*
 * Holds one chapter as an optional level, a title and an observable list of paragraph models.
 * ToString renders the chapter through DocxModelTextRenderer with default rendering options into a
 * ZStringWriter, which is disposed after its text is taken.
 */
using Cysharp.Text;
using Cydevex.Extensions.Collections.ObjectModel;

namespace Cydevex.Documents.Docx.ModelConversion;

public sealed class DocxChapterModel
{
    public DocxChapterModel(
        int? level,
        string title)
    {
        Level = level;
        Title = title;
    }

    public int? Level { get; init; }

    public string Title { get; init; }

    public ObservableList<DocxParagraphModel> Children { get; } = new ();

    public override string ToString()
    {
        using var writer = new ZStringWriter();

        DocxModelTextRenderer.WriteTo(this, writer, new DocxModelTextRenderingOptions());

        return writer.ToString();
    }
}
