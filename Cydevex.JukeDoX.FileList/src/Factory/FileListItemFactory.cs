/*
 * Builds FileListItem objects from file paths, supplied content, saved data or a document origin,
 * initializes each on a background task, and adds the results to the shared Items collection.
 * While an item initializes it sits in Loading, which feeds IsLoading and LoadingItems for a view.
 * Path input is walked depth-first: paths the loader provider has candidates for become items, and
 * other paths go to the path extractor, whose results are walked in turn. Duplicates by full path
 * are skipped. Content input first passes through a document creator and a save-file dialog to get
 * a file to load.
 */
using System.Collections;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using Microsoft.Extensions.Options;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Documents.DataModel.Loading;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Logging;
using Cydevex.JukeDoX.FileList.Setting;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;

namespace Cydevex.JukeDoX.FileList.Factory;

[Logging("StaticLogger", "_logger")]
[Disposable("_d")]
public sealed partial class FileListItemFactory : IDisposable
{
    private readonly IOptionsMonitor<FileListOption> _settingManager;
    private readonly FileDataLoaderProvider _loaderProvider;
    private readonly IModifiedFileSerializer _modifiedFileSerializer;
    private readonly IOptionsMonitor<DocumentLoadOption> _optionsMonitor;
    private readonly IReadOnlyList<IDocumentCreator> _creators;
    private readonly IDocumentSaveFileDialog _saveFileDialog;
    private readonly IDocumentReloadDialog _reloadDialog;
    private readonly FullPathEqualityComparer _fullPathEqualityComparer = new();
    private readonly IPathExtractor _pathExtractor;

    private ReactiveCollection<FileListItem> Loading { get; }

    public ReadOnlyReactivePropertySlim<bool> IsLoading { get; }

    public ReadOnlyReactiveCollection<FileListItem> LoadingItems { get; }

    public FileListItemCollection Items { get; }

    public FileListItemFactory(
        FileListItemCollection items,
        IOptionsMonitor<FileListOption> settingManager,
        IPathExtractor pathExtractor,
        FileDataLoaderProvider loaderProvider,
        IModifiedFileSerializer modifiedFileSerializer,
        IOptionsMonitor<DocumentLoadOption> optionsMonitor,
        IReadOnlyList<IDocumentCreator> creators,
        IDocumentSaveFileDialog saveFileDialog,
        IDocumentReloadDialog reloadDialog
    )
    {
        Items = items;
        _settingManager = settingManager;
        _pathExtractor = pathExtractor;
        _loaderProvider = loaderProvider;
        _modifiedFileSerializer = modifiedFileSerializer;
        _optionsMonitor = optionsMonitor;
        _creators = creators;
        _saveFileDialog = saveFileDialog;
        _reloadDialog = reloadDialog;

        Loading = new ReactiveCollection<FileListItem>();
        // The items only pass through while loading and live on in the file list, so the view
        // does not dispose them when they leave it.
        LoadingItems = Loading.ToReadOnlyReactiveCollection(disposeElement: false).AddTo(_d);
        // IsLoading is true while Loading holds at least one item; two items initializing at once
        // give Count 2 and true, and once both are removed Count 0 gives false.
        IsLoading = Loading.ObserveProperty(x => x.Count, true).Select(x => x > 0).ToReadOnlyReactivePropertySlim(false, mode: ReactivePropertyMode.Default).AddTo(_d);
    }

    public async Task<FileListItem[]> OpenFromPathAsync(IEnumerable<string> paths, CancellationToken cancellationToken = default)
    {
        // Cancellation still reaches the walk even though None is passed here: ToArrayAsync hands
        // its token to the enumerator, and the [EnumeratorCancellation] parameter receives it.
        var array = await CreateFromPath(paths, new FileListItemServiceFactoryOptions(), CancellationToken.None).ToArrayAsync(cancellationToken);

        // The whole batch goes to Items only after every path has been initialized, so the list
        // does not fill part-way.
        Items.TryAdd(array);

        return array;
    }

    public async Task<FileListItem[]> InsertFromPathAsync(IEnumerable<string> paths, int index, CancellationToken cancellationToken)
    {
        var array = await CreateFromPath(paths, new FileListItemServiceFactoryOptions(), CancellationToken.None).ToArrayAsync(cancellationToken);

        Items.TryInsert(index, array);

        return array;
    }

    public async Task<FileListItem?> OpenFromContentAsync(string extension, string? fileNameHint, object content, CancellationToken cancellationToken = default)
    {
        var item = await CreateFromContent(extension, fileNameHint, content, new FileListItemServiceFactoryOptions { Overwrite = true }, cancellationToken);
        // A null item means no creator supports the extension or the save dialog returned no file;
        // nothing is added then.
        if (item is not null)
        {
            Items.TryAdd(item);
        }

        return item;
    }

    public async Task<FileListItem> OpenSavedAsync(DocumentOrigin documentOrigin, JsonObject data, CancellationToken cancellationToken)
    {
        // The saved JSON travels inside the options into the new item.
        var item = await CreateFromFile(documentOrigin, new FileListItemServiceFactoryOptions(data), cancellationToken);

        Items.TryAdd(item);

        return item;
    }

    public async Task<FileListItem> OpenUsedAsync(DocumentOrigin documentOrigin, CancellationToken cancellationToken)
    {
        var item = await CreateFromFile(documentOrigin, null, cancellationToken);

        Items.TryAdd(item);

        return item;
    }

    public async Task<FileListItem> OpenOnReloadAsync(string? editingFile, CancellationToken cancellationToken)
    {
        // editingFile may be null and is passed to DocumentOrigin as it is.
        var item = await CreateFromFile(new DocumentOrigin(editingFile), new FileListItemServiceFactoryOptions { Overwrite = true }, cancellationToken);

        Items.TryAdd(item);

        return item;
    }

    private async ValueTask<FileListItem> CreateFromFile(
        DocumentOrigin documentOrigin,
        FileListItemServiceFactoryOptions options,
        CancellationToken cancellationToken
    )
    {
        // Task.Run keeps construction and initialization off the caller's thread, and
        // ConfigureAwait(false) lets the continuation run without returning to the caller's
        // context.
        return await Task.Run(async () =>
        {
            var fileListItem = new FileListItem(documentOrigin, _loaderProvider, _modifiedFileSerializer, _optionsMonitor, _saveFileDialog, _reloadDialog, this, options);
            // The item enters Loading before Initialize starts, so IsLoading and LoadingItems
            // reflect it for the whole initialization.
            Loading.AddOnScheduler(fileListItem);
            try
            {
                await fileListItem.Initialize(cancellationToken);
            }
            finally
            {
                // Removal sits in finally so a failed or cancelled Initialize still leaves
                // Loading, letting IsLoading fall back to false; the exception still propagates.
                Loading.RemoveOnScheduler(fileListItem);
            }

            return fileListItem;
        }, cancellationToken).ConfigureAwait(false);
    }

    private async IAsyncEnumerable<FileListItem> CreateFromPath(
        IEnumerable<string> paths,
        FileListItemServiceFactoryOptions options,
        [EnumeratorCancellation] CancellationToken cancellationToken
    )
    {
        // The full-path comparer makes two spellings of one file count as a single entry, so each
        // path is handled at most once, even if the extractor returns a path again.
        var found = new HashSet<string>(_fullPathEqualityComparer);
        var queue = new Stack<string>();
        // Pushing in reverse makes the first path pop first: paths a, b, c are pushed as c, b, a
        // and popped as a, b, c. ToArray forces the lazy Do to run.
        paths.Reverse().Do(queue.Push).ToArray();

        while (queue.Any())
        {
            var current = queue.Pop();
            if (found.Contains(current))
            {
                continue;
            }

            found.Add(current);

            var compatibilityList = await _loaderProvider.GetCandidates(current, cancellationToken);
            if (compatibilityList.Count > 0)
            {
                foreach (var (key, value) in compatibilityList)
                {
                    // Only origins with at least one candidate loader become items, so one path
                    // can produce several items, one per origin.
                    if (value.Any())
                    {
                        // Items are created one at a time, each finishing before the next starts.
                        yield return await CreateFromFile(key, options, cancellationToken);
                    }
                }
            }
            else
            {
                // Extracted paths are pushed in reverse on top of the remaining ones, so they are
                // handled in their own order before later siblings: with b waiting, a expanding to
                // a1 and a2 gives a1, a2, then b.
                _pathExtractor.Extract(current).Reverse().Do(queue.Push).ToArray();
            }
        }
    }

    private async ValueTask<FileListItem?> CreateFromContent(
        string extension,
        string? fileNameHint,
        object content,
        FileListItemServiceFactoryOptions options,
        CancellationToken cancellationToken
    )
    {
        var documentOrigin = await CreateDocument(extension, fileNameHint, content, cancellationToken);
        if (documentOrigin is null) return null;

        FileListItemServiceFactoryOptions newOptions = new() { Overwrite = true };

        return await CreateFromFile(documentOrigin, newOptions, cancellationToken);
    }

    private async ValueTask<DocumentOrigin?> CreateDocument(
        string extension,
        string? fileNameHint,
        object content,
        CancellationToken cancellationToken
    )
    {
        // The first creator in list order that supports the extension wins.
        var creator = _creators.FirstOrDefault(x => x.IsSupported(extension));
        if (creator is null) return null;

        var path = _settingManager.CurrentValue.NewFileFolder.Path;
        // A fixed default base name is used when no hint is given.
        if (fileNameHint is null) fileNameHint = "新しいファイル";
        // The extension is appended as is, so hint "memo" with ".txt" gives "memo.txt".
        var name = fileNameHint + extension;

        // The dialog starts in the configured new-file folder; if it yields no file, no document
        // is created and null is returned.
        if (_saveFileDialog.GetSaveFile((DirectoryPath)path, name) is { } filePath)
        {
            return await creator.Create((string)filePath, content, cancellationToken);
        }

        return null;
    }
}

/// <summary>
/// Pairs a compatibility result with its loader and exposes that result's origin and priority
/// directly.
/// </summary>
public sealed record LoaderCandidate(DocumentDataCompatibility Compatibility, IDocumentDataLoader Loader)
{
    public DocumentOrigin DocumentOrigin => Compatibility.DocumentOrigin;

    public int Priority => Compatibility.Priority;
}
