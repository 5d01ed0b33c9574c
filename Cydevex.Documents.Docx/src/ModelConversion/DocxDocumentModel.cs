/*
 * Root of the converted document tree, where sections hold chapters. ToString renders the whole
 * tree to text with default rendering options, and EnumerateChapters flattens the chapters of
 * every section in section order.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Text;
using Cydevex.Extensions.Collections.ObjectModel;

namespace Cydevex.Documents.Docx.ModelConversion;

public sealed class DocxDocumentModel
{
    public ObservableList<DocxSectionModel> Children { get; } = new();

    public override string ToString()
    {
        using var writer = new ZStringWriter();
        this.WriteTo(writer, new DocxModelTextRenderingOptions());
        return writer.ToString();
    }

    public IEnumerable<DocxChapterModel> EnumerateChapters()
    {
        return Children.SelectMany(x => x.Children);
    }
}
