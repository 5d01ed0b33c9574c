/*
 * Offers .eml files that exist on disk as loadable documents and turns them into outline document
 * data. GetCompatibilityAsync is the probe: it returns an empty compatibility set for missing
 * files or other extensions, and otherwise a single entry whose origin has no inner path. Load
 * reads the file, takes its header and body as two sources and its metadata as an array, and
 * passes them with no rubies and the shared chapter handler.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Loading;
using Cydevex.Documents.DataModel.Metadata;
using Cydevex.Documents.DataModel.Ruby;
using IDocumentDataLoader = Cydevex.Documents.DataModel.Loading.IDocumentDataLoader;
using Cydevex.Documents.EML;
using Cydevex.Extensions.IO;

namespace Cydevex.JukeDoX4.Documents.EML;

internal sealed class EmlDocumentLoader : IDocumentDataLoader
{
    private readonly CompositeDisposable _d = [];
    /// <summary>
    /// One chapter handler per loader instance, passed to every OutlineDocumentData this loader
    /// returns.
    /// </summary>
    private readonly OutlineDocumentChapterHandler _chapterHandler = new();

    public ValueTask<DocumentDataCompatibilities> GetCompatibilityAsync(
        string path, 
        CancellationToken cancellationToken)
    {
        if (!File.Exists(path))
            return ValueTask.FromResult(new DocumentDataCompatibilities());

        var extension = PathHelper.AsFilePath(path);
        // Only the extension is compared here; the file's content is not inspected before it is
        // reported compatible.
        if (extension.ExtensionEquals(".eml"))
            return ValueTask.FromResult(new DocumentDataCompatibilities(
                new DocumentDataCompatibility(new DocumentOrigin(path, null), 1024 * 1024 * 6)));

        return ValueTask.FromResult(new DocumentDataCompatibilities());
    }

    public async ValueTask<IDocumentData> Load(
        DocumentOrigin documentOrigin, 
        CancellationToken cancellationToken)
    {

        using var eml = await Eml.LoadAsync(documentOrigin.FilePath, cancellationToken);

        // Header comes first and body second, and the sources keep that order.
        var sources = new[]
        {
            eml.Header(),
            eml.Body()
        };
        // ToArray enumerates the metadata right away, while eml is still open inside the using
        // scope.
        var metadatas = eml.Metadata().ToArray();

        return new OutlineDocumentData(
            documentOrigin,
            sources,
            metadatas,
            Array.Empty<IRuby>(),
            _chapterHandler);
    }
}
