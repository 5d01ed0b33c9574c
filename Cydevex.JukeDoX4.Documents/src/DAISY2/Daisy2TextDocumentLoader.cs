using System.Reactive.Disposables;
using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Documents.DataModel.Loading;
using Cydevex.Documents.DataModel.Metadata;
using Cydevex.Documents.DAISY2;
using Cydevex.Extensions.IO;

namespace Cydevex.JukeDoX4.Documents.DAISY2;

/// <summary>
/// DAISY 2.02 の図書をテキストとして読み込みます
/// </summary>
internal sealed class Daisy2TextDocumentLoader : IDocumentDataLoader
{
    private readonly CompositeDisposable _d = [];
    private readonly OutlineDocumentChapterHandler _chapterHandler = new();

    public ValueTask<DocumentDataCompatibilities> GetCompatibilityAsync(
        string path,
        CancellationToken cancellationToken)
    {
        // A folder, an ncc.html or a zip is searched; one origin per book found, so a zip with two
        // books gives two documents.
        return ValueTask.FromResult(new DocumentDataCompatibilities(
            Daisy2.Find(path).Select(origin => new DocumentDataCompatibility(origin, 1024 * 1024 * 6))));
    }

    public ValueTask<IDocumentData> Load(
        DocumentOrigin documentOrigin,
        CancellationToken cancellationToken)
    {
        using var book = Daisy2.Open(documentOrigin);

        // Text before the first heading has no chapter name and gets an empty one.
        var sources = book.GetTextByChapter()
            .Select(x => new TextChapterSource(x.Text, x.ChapterLevel, x.ChapterName ?? ""))
            .ToArray();
        var metadata = book.Metadata.OfType<IMetadata>().ToArray();

        return ValueTask.FromResult<IDocumentData>(new OutlineDocumentData(
            documentOrigin,
            sources,
            metadata,
            [],
            _chapterHandler));
    }
}
