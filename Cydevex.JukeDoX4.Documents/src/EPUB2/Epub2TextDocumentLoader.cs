/*
 * Finds the EPUB 2 packages in an existing file and loads one of them as outline document data.
 * GetCompatibilityAsync checks the extension, then asks Epub.DetectVersion for the packages and
 * yields one compatibility per version-2 entry, with that entry's root file path as the inner
 * path. Load opens the package named by that inner path and splits its text into chapters using
 * the ruby mode from the options. It then combines those chapters with the book's metadata and
 * rubies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Loading;
using Cydevex.Documents.DataModel.Metadata;
using Cydevex.Documents.DataModel.Ruby;
using IDocumentDataLoader = Cydevex.Documents.DataModel.Loading.IDocumentDataLoader;
using Cydevex.Documents.EPUB;
using Cydevex.Documents.EPUB2;
using Cydevex.Extensions.IO;
using Cydevex.Documents.EPUB2.Book;

namespace Cydevex.JukeDoX4.Documents.EPUB2;

internal sealed class Epub2TextDocumentLoader : IDocumentDataLoader
{
    private readonly CompositeDisposable _d = [];
    private readonly OutlineDocumentChapterHandler _chapterHandler = new();

    public Epub2TextDocumentLoader(IOptionsMonitor<Epub2LoadSetting> epub2OptionOwner)
    {
        _epub2OptionOwner = epub2OptionOwner;
    }
    /// <summary>
    /// Read through CurrentValue during each load rather than captured here, so each load uses the
    /// monitor's value at that time.
    /// </summary>
    private readonly IOptionsMonitor<Epub2LoadSetting> _epub2OptionOwner;

    public ValueTask<DocumentDataCompatibilities> GetCompatibilityAsync(
        string path,
        CancellationToken cancellationToken)
    {
        if (!File.Exists(path))
            return ValueTask.FromResult(new DocumentDataCompatibilities());

        if (!Epub2.IsSupportedExtension(path))
            return ValueTask.FromResult(new DocumentDataCompatibilities());

        // A file with no version-2 package yields nothing from the filter, giving an empty set
        // like the early returns.
        return ValueTask.FromResult(new DocumentDataCompatibilities(
        Epub.DetectVersion(path).Where(e => e.Version == EpubVer.Ver2).Select(epubInfo => new DocumentDataCompatibility(
            new DocumentOrigin(path, epubInfo.RootFile.FullPath),
            1024 * 1024 * 6))));
    }

    public ValueTask<IDocumentData> Load(
        DocumentOrigin documentOrigin,
        CancellationToken cancellationToken)
    {
        var epub2Book = Epub2.OpenBook(documentOrigin.FilePath, documentOrigin.InnerPath);

        // ToArray runs the lazy Convert iterator immediately, so the ruby setting is read during
        // this call.
        var sources = Convert(epub2Book).ToArray();

        return ValueTask.FromResult<IDocumentData>(new OutlineDocumentData(
            documentOrigin,
            sources,
            epub2Book.Metadata,
            epub2Book.GetRubies().ToArray(),
            _chapterHandler));
    }

    IEnumerable<TextChapterSource> Convert(IEpub2Book book)
    {
        foreach (var epub2Text in Epub2TextHelper.GetTextByChapter(book, _epub2OptionOwner.CurrentValue.Ruby))
        {
            // A null chapter name becomes an empty string.
            yield return new TextChapterSource(epub2Text.Text, epub2Text.ChapterLevel, epub2Text.ChapterName ?? "");
        }
    }

}
