using System.Reactive.Disposables;
using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Documents.DataModel.Loading;
using Cydevex.Documents.DAISY3;
using Cydevex.Extensions.IO;

namespace Cydevex.JukeDoX4.Documents.DAISY3;

/// <summary>
/// DAISY 3 の図書をテキストとして読み込みます
/// </summary>
internal sealed class Daisy3TextDocumentLoader : IDocumentDataLoader
{
    private readonly CompositeDisposable _d = [];
    private readonly OutlineDocumentChapterHandler _chapterHandler = new();

    public ValueTask<DocumentDataCompatibilities> GetCompatibilityAsync(
        string path,
        CancellationToken cancellationToken)
    {
        // A folder, an .opf, an .ncx or a zip is searched; every book found is offered under its
        // OPF.
        return ValueTask.FromResult(new DocumentDataCompatibilities(
            Daisy3.Find(path).Select(origin => new DocumentDataCompatibility(origin, 1024 * 1024 * 6))));
    }

    public ValueTask<IDocumentData> Load(
        DocumentOrigin documentOrigin,
        CancellationToken cancellationToken)
    {
        var book = Daisy3.Open(documentOrigin);

        // Text before the first heading has no chapter name and gets an empty one.
        var sources = book.GetTextByChapter()
            .Select(x => new TextChapterSource(x.Text, x.ChapterLevel, x.ChapterName ?? ""))
            .ToArray();

        return ValueTask.FromResult<IDocumentData>(new OutlineDocumentData(
            documentOrigin,
            sources,
            book.Metadata.ToArray(),
            [],
            _chapterHandler));
    }
}
