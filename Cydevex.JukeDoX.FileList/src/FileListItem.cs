/*
 * Holds one entry of a file list: a document origin plus reactive state for its loaded data, save
 * location, language and selection. Initialize looks up loader candidates, then tries to
 * deserialize a previously saved modified file at SavePath, and falls back to the loader chosen
 * for the origin only if that fails. Both load paths take the same async lock and raise the
 * Loading busy flag, and each swaps Data before disposing the replaced document. SavePath drives
 * OverWriting, a periodic existence check and where SaveAsync writes. ToJsonObject stores Language
 * and SavePath under the same keys the constructor reads back from options.
 */
#nullable enable
using System.IO;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Loading;
using Cydevex.Extensions;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Threading;
using Cydevex.JukeDoX.FileList.Factory;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Reactive.Bindings.Notifiers;
using ZLogger;

namespace Cydevex.JukeDoX.FileList;

[Disposable("_d")]
[Logging("StaticLogger", "_logger")]
public sealed partial class FileListItem : IDisposable
{
    /// <summary>
    /// Shared by TryLoadModifying and TryLoad so that two loads cannot interleave their swaps of
    /// Data.
    /// </summary>
    private readonly AsyncLocker _locker = new();
    private readonly FileDataLoaderProvider _loaderProvider;
    private readonly IModifiedFileSerializer _modifiedFileSerializer;
    private readonly IOptionsMonitor<DocumentLoadOption> _loadOption;
    private readonly IDocumentSaveFileDialog _documentSaveFileDialog;
    private readonly IDocumentReloadDialog _documentReloadDialog;
    private readonly FileListItemFactory _factory;

    private const string LanguageSettingKey = "Language";
    /// <summary>
    /// Key under which ToJsonObject stores the save path and the constructor reads it back.
    /// </summary>
    private const string LoaderSettingKey = "EditedFile";

    public FileListItem(DocumentOrigin documentOrigin, FileDataLoaderProvider loaderProvider,
        IModifiedFileSerializer modifiedFileSerializer,
        IOptionsMonitor<DocumentLoadOption> loadOption, IDocumentSaveFileDialog documentSaveFileDialog,
        IDocumentReloadDialog documentReloadDialog, FileListItemFactory factory,
        FileListItemServiceFactoryOptions? options)
    {
        _loaderProvider = loaderProvider;
        _modifiedFileSerializer = modifiedFileSerializer;
        _loadOption = loadOption;
        _documentSaveFileDialog = documentSaveFileDialog;
        _documentReloadDialog = documentReloadDialog;
        _factory = factory;
        
        DocumentOrigin = documentOrigin;
        Selected = new ReactivePropertySlim<bool>().AddTo(_d);
        Name = new ReactivePropertySlim<string>(documentOrigin.FileNameWithoutExtension).AddTo(_d);
        Loading = new BusyNotifier();
        Data = new ReactivePropertySlim<IDocumentData?>().AddTo(_d);
        // Overwrite true saves onto the origin file itself. False reuses the stored path only if
        // that file still exists. Null options or a null Overwrite leave no save path.
        FilePath? savePath = options?.Overwrite switch
        {
            true => DocumentOrigin.FilePath.AsFilePath(),
            false => options.GetValue<string>(LoaderSettingKey) is { } path && System.IO.File.Exists(path)
                ? (FilePath?)path
                : null,
            _ => null
        };
        SavePath = new ReactivePropertySlim<FilePath?>(savePath).AddTo(_d);
        // Seeded with the current value so OverWriting is correct before SavePath first changes.
        OverWriting = SavePath.Select(IsOverwriting).ToReadOnlyReactivePropertySlim(IsOverwriting(SavePath.Value)).AddTo(_d);
        // The first tick comes after 5000 ms and then every 5000 ms, on the thread pool.
        var timer = Observable.Timer(TimeSpan.FromMilliseconds(5000), TimeSpan.FromMilliseconds(5000),
            ThreadPoolScheduler.Instance);
        // CombineLatest emits only once both sources have emitted. So this stays false until the
        // first timer tick, then rechecks on every tick and on every SavePath change.
        ModifyingFileAvailable = SavePath.CombineLatest(timer,
            (s, _) => s is not null && s.Value.Exists()).ToReadOnlyReactivePropertySlim().AddTo(_d);

        // True only for a plain file with no InnerPath whose own path is the save path.
        bool IsOverwriting(FilePath? ii) => DocumentOrigin.InnerPath is null 
                                           && DocumentOrigin.FilePath.Equals(ii);
        
        // Falls back to Japanese when there are no options or no stored language.
        Language = new ReactivePropertySlim<LanguageTag>(
            options?.GetValue<LanguageTag>(LanguageSettingKey) ?? KnownLanguageTags.Japanese).AddTo(_d);
        // Switch follows the Modified stream of whichever document is current. A null Data counts
        // as not needing a save.
        NeedSave = Data.Select(static x => x?.Modified ?? Observable.Return(false))
            .Switch().ToReadOnlyReactivePropertySlim().AddTo(_d);
    }

    [IgnoreDataMember] private readonly CompositeDisposable _d = [];

    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(FileListItem));

    [IgnoreDataMember] private bool disposedValue;

    public DocumentOrigin DocumentOrigin { get; }
    public ReactivePropertySlim<bool> Selected { get; }
    public ReactivePropertySlim<string> Name { get; }
    public ReactivePropertySlim<LanguageTag> Language { get; }
    public BusyNotifier Loading { get; }
    private LoaderCandidates? LoaderCandidates { get; set; }
    public ReactivePropertySlim<IDocumentData?> Data { get; }
    public ReactivePropertySlim<FilePath?> SavePath { get; }
    public IReadOnlyReactiveProperty<bool> ModifyingFileAvailable { get; }
    public IReadOnlyReactiveProperty<bool> OverWriting { get; }

    public IReadOnlyReactiveProperty<bool> NeedSave { get; }

    public async ValueTask Initialize(CancellationToken cancellationToken)
    {
        // The result is discarded here. The call only fills LoaderCandidates so that TryLoad can
        // reuse them.
        await GetLoader(cancellationToken);

        if (await TryLoadModifying(cancellationToken))
        {
            return;
        }

        await TryLoad(cancellationToken);
    }

    public void Reload()
    {
        ReloadAsync().FireAndForget();

        async ValueTask ReloadAsync()
        {
            // When overwriting, the save path is the origin itself, so no confirmation is asked.
            // Otherwise a separate saved file that still exists triggers the dialog.
            if (!OverWriting.Value)
            {
                if (SavePath.Value is { } savePath && savePath.Exists())
                {
                    var option = _documentReloadDialog.Confirm(DocumentOrigin, savePath);
                    switch (option)
                    {
                        case ReloadOption.Reload:
                            break;
                        case ReloadOption.SaveAndReload:
                            // Hands the saved file's path to the factory without waiting, then
                            // goes on to reload this item.
                            _factory.OpenOnReloadAsync(savePath.FullPath, CancellationToken.None).FireAndForget();
                            break;
                        default:
                            return;
                    }
                }
            }

            // Clearing the candidates makes GetLoader query the provider again. Clearing SavePath
            // makes TryLoad read from the origin, and it may set SavePath again if the new loader
            // overwrites.
            LoaderCandidates = null;
            SavePath.Value = null;
            await TryLoad();
        }
    }

    public void Save()
    {
        SaveAsync(CancellationToken.None).FireAndForget();
    }

    public async ValueTask SaveAsync(CancellationToken cancellationToken)
    {
        if (Data.Value is not { } data) return;
        // An existing save path is written in place without a dialog, and the data is marked
        // saved.
        if (SavePath.Value?.Exists() == true)
        {
            await _modifiedFileSerializer.Serialize(SavePath.Value.Value.FullPath, data, cancellationToken);
            data.Saved();
            return;
        }

        // The dialog starts in the stale save path's directory or else the configured modifying
        // directory. It suggests the origin name plus the serializer's extension, for example
        // "report" followed by that extension. Only a valid result is used.
        var dir = SavePath.Value?.Directory().FullPath ?? _loadOption.CurrentValue.ModifyingDirectory.Path;
        var name = DocumentOrigin.FileNameWithoutExtension + _modifiedFileSerializer.GetSerializeExtension(Data.Value);
        if (_documentSaveFileDialog.GetSaveFile(dir, name) is { IsValid: true } path)
        {
            SavePath.Value = path;
            await _modifiedFileSerializer.Serialize(path.FullPath, data, cancellationToken);
            data.Saved();
        }
    }

    /// <summary>
    /// Two items are equal when they share a DocumentOrigin, which matches GetHashCode.
    /// </summary>
    public bool Equals(FileListItem? other)
    {
        if (other is null) return false;
        if (ReferenceEquals(this, other)) return true;
        return DocumentOrigin.Equals(other.DocumentOrigin);
    }

    public override int GetHashCode() => DocumentOrigin.GetHashCode();

    /// <summary>
    /// The selection flag is passed in instead of being read from Selected, so the caller decides
    /// what is stored.
    /// </summary>
    public JsonNode ToJsonObject(JsonSerializerOptions options, bool selected)
    {
        var node = new JsonObject
        {
            { "Path", JsonSerializer.SerializeToNode(DocumentOrigin, options) },
            { "Selected", JsonSerializer.SerializeToNode(selected) }
        };
        if (Language.Value is { } language)
        {
            node.Add(LanguageSettingKey, JsonSerializer.SerializeToNode(language, options));
        }

        if (SavePath.Value is { } path)
        {
            // Stored as a plain string, which the constructor reads back as a string and checks
            // for existence.
            node.Add(LoaderSettingKey, JsonValue.Create(path.ToString()));
        }

        return node;
    }

    private async ValueTask<LoaderCandidate?> GetLoader(CancellationToken cancellationToken)
    {
        // The provider is queried only while no candidates are cached. A null result caches
        // nothing, so the next call queries the provider again.
        return (LoaderCandidates ??= await _loaderProvider.GetCandidates(DocumentOrigin, cancellationToken))
            ?.GetCandidate();
    }

    private async Task<bool> TryLoadModifying(CancellationToken cancellationToken)
    {
        using var l = await _locker.LockAsync();
        using var _ = Loading.ProcessStart();
        if (SavePath.Value is { } path)
        {
            if (path.Exists())
            {
                using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                try
                {
                    if (await _modifiedFileSerializer.Deserialize(DocumentOrigin, path, cts.Token) is { } data)
                    {
                        // A load that finishes after cancellation is dropped and Data is left
                        // unchanged.
                        if (cts.IsCancellationRequested)
                        {
                            return false;
                        }

                        // The old document is disposed only after Data points at the new one.
                        var old = Data.Value;
                        Data.Value = data;
                        old?.Dispose();
                        return data is not null;
                    }
                }
                catch (Exception e)
                {
                    // Errors are logged and reported as false, so Initialize falls back to
                    // TryLoad.
                    _logger.OnError()?.ZLogError(e, $"{e.Message}");
                    return false;
                }
            }
        }

        return false;
    }

    private ValueTask<bool> TryLoad() => TryLoad(CancellationToken.None);

    private async ValueTask<bool> TryLoad(CancellationToken cancellationToken)
    {
        using var l = await _locker.LockAsync();
        using var _ = Loading.ProcessStart();
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        if (await GetLoader(cts.Token) is not { } loader)
        {
            return false;
        }

        // A loader that overwrites a plain file makes the origin itself the save path, which turns
        // OverWriting on.
        if (loader.Compatibility.OverWrite && loader.DocumentOrigin.InnerPath is null)
        {
            SavePath.Value = loader.DocumentOrigin.FilePath;
        }

        var dataLoader = loader.Loader;

        try
        {
            if (await dataLoader.Load(DocumentOrigin, cts.Token) is { } data)
            {
                // A load that finishes after cancellation is discarded, as in TryLoadModifying.
                if (cts.IsCancellationRequested)
                {
                    return false;
                }

                var old = Data.Value;
                Data.Value = data;
                old?.Dispose();
                return data is not null;
            }
        }
        catch (Exception e)
        {
            // Failures are logged and leave the previous Data in place.
            _logger.OnError()?.ZLogError(e, $"{e.Message}");
            return false;
        }

        return false;
    }
}
