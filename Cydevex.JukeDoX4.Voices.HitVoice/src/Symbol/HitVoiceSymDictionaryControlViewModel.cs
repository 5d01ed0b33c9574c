/*
 * Backs the editor screen for a symbol-reading dictionary of word/sym entries. A DataStoreEditor
 * over the context's data store holds the entry list and the entry being edited. Reactive commands
 * are enabled by the editor's state streams, and those commands drive saving, removal, undo,
 * reading fixes and test playback. Import and export pass entries through file dialogs. A
 * collection view over the same items adds sorting and an optional word search, and every
 * subscription is owned by _d, so one Dispose tears them all down.
 */
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using System.Windows.Data;
using Microsoft.Extensions.Options;
using Ookii.Dialogs.Wpf;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Reactive.Bindings.Notifiers;
using Cydevex.Extensions;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.EnumeratedType;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Text;
using Cydevex.Extensions.WPF;
using Cydevex.Extensions.WPF.Controls;
using Cydevex.Extensions.WPF.Dialogs;
using Cydevex.JukeDoX.Dictionary;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Dictionary.Import;
using Cydevex.Voices.Dictionary.IO;
using Cydevex.Voices.HitVoice;
using Cydevex.Voices.HitVoice.Settings;
using Cydevex.Voices.HitVoice.Symbol;
using CompositeDisposable = System.Reactive.Disposables.CompositeDisposable;

namespace Cydevex.JukeDoX4.Voices.HitVoice.Symbol;

[Logging("StaticLogger", "_logger")]
[Disposable("_d")]
public sealed class HitVoiceSymDictionaryControlViewModel
    : BindableBase, IDisposable
{
    [IgnoreDataMember] private static readonly Microsoft.Extensions.Logging.ILogger StaticLogger =
        LogManager.CreateLogger(nameof(HitVoiceSymDictionaryControlViewModel));

    private readonly IOptionsMonitor<HitVoiceSetting> _settingOwner;
    private readonly Cydevex.Voices.HitVoice.IHitVoiceSynthesizeEngine _synthesizer;
    private readonly HitVoiceSynthesizeSystem _synthesizeSystem;
    [IgnoreDataMember] private readonly Microsoft.Extensions.Logging.ILogger<HitVoiceSymDictionaryControlViewModel> _logger =
        LogManager.CreateLogger<HitVoiceSymDictionaryControlViewModel>();
    private readonly IDictionaryFileWriter _dictionaryFileWriter;
    private readonly IDictionaryImportDialogService _dictionaryImportDialogService;
    private readonly DictionaryEditorContext _dictionaryEditorContext;
    /// <summary>
    /// Taken from the editor context in the constructor, and shared by the editor and every import
    /// service created later, so imports go to the same store the list shows.
    /// </summary>
    private readonly IDataStore _dataStoreContext;

    /// <summary>
    /// Async void because it runs from a command; a null file name means the user cancelled the
    /// save dialog.
    /// </summary>
    private async void OnShowExport()
    {
#pragma warning disable IDE0016
        var fileName = WpfFileDialog.ShowSaveFileDialog(dialog =>
        {
            dialog.Title = "エクスポート辞書ファイル選択";
            dialog.Filter = "辞書ファイル|*.json";
            dialog.FileName = "JukeDoX4法人向け日本語音声詳細読み辞書.json";
            dialog.AddExtension = true;
            dialog.DefaultExt = ".json";
        });
#pragma warning restore IDE0016
        if (fileName == null)
            return;

        // Exports every item in Editor.Items, not the filtered or selected view, so the search
        // filter has no effect on what is written.
        var parameters = Editor.Items.Select(x => x.Entity).ToArray();
        await _dictionaryFileWriter.WriteAsync(parameters, fileName, CancellationToken.None);
    }

    private async void OnShowImport()
    {
        // An empty result ends the import before any service is created.
        var dictionaryEntries = await _dictionaryImportDialogService.OpenDictionaryExportFile().ToArrayAsync();

        if (dictionaryEntries is { Length: <= 0 })
            return;

        // A new import service is built on each import, bound to the shared data store and
        // synthesize system.
        IDictionaryImportService service =
            new HitVoiceSymDictionaryImportService(_dataStoreContext, _synthesizeSystem);

        var y = await service
            .Convert(dictionaryEntries, CancellationToken.None)
            .ToArrayAsync();

        // The user picks an action for each converted entry; null means the dialog was cancelled
        // and nothing is imported.
        var importEntries = _dictionaryImportDialogService
            .ShowSelectImportActionDialog(y);


        if (importEntries != null)
            await service.Import(importEntries, CancellationToken.None);
    }

    public HitVoiceSymDictionaryControlViewModel(
        IOptionsMonitor<HitVoiceSetting> settingOwner,
        HitVoiceTestPlay testPlay,
        IHitVoiceSynthesizeEngine synthesizer,
        HitVoiceSynthesizeSystem synthesizeSystem,
        JsonDictionaryFile dictionaryFileWriter,
        IDictionaryImportDialogService dictionaryImportDialogService,
        DictionaryEditorContext dictionaryEditorContext
    )
    {
        _settingOwner = settingOwner;
        _synthesizer = synthesizer;
        _synthesizeSystem = synthesizeSystem;
        _dictionaryImportDialogService = dictionaryImportDialogService;
        _dictionaryEditorContext = dictionaryEditorContext;
        _dictionaryFileWriter = dictionaryFileWriter;

        _dataStoreContext = dictionaryEditorContext.VoiceDictionaryDataProvider.Value;

        // The first entry being edited is seeded from the context's word and from its reading
        // after FixSym.
        var word = dictionaryEditorContext.Word.Value;

        var sym = HitVoiceSymbolHelper.FixSym(dictionaryEditorContext.Reading.Value);
        var entryEditor = new HitVoiceSymEntryEditor(word, sym);
        // Editor must exist before the later steps, because each of them subscribes to its Items,
        // Editing or state streams.
        Editor = new DataStoreEditor<HitVoiceSymEntry, HitVoiceSymEntryEditor>(_dataStoreContext, entryEditor).AddTo(
            _d);
        SaveButtonText = Editor.Mode.Select(x => x.GetDisplayName()).ToReadOnlyReactivePropertySlim(
                Editor.Mode.Value.GetDisplayName())
            .AddTo(_d);
        // Recomputed whenever an item's Selected changes; the initial value is taken once here
        // from the current items.
        AllSelected = Editor.Items
            .ObserveElement((e, o) => e
                .ObserveProperty(x => x.Selected)
                .Select(_ => e)
                .Subscribe(o)
            )
            .Select(_ => Editor.Items.All(x => x.Selected))
            .ToReadOnlyReactivePropertySlim(Editor.Items.All(x =>
                x.Selected)).AddTo(_d);

        SelectAll = new ReactiveCommand().WithSubscribe(() =>
        {
            // This acts as a toggle. If every item is selected, all are cleared; otherwise all are
            // selected. With an empty list All is true and nothing changes.
            var allSelect = Editor.Items.All(x => x.Selected);

            if (allSelect)
                foreach (var x in Editor.Items)
                    x.Selected = false;
            else

                foreach (var x in Editor.Items)
                    x.Selected = true;
        }, x => x.AddTo(_d)).AddTo(_d);

        // Tracks the error count of the entry being edited, and drives whether Fix can run.
        HasError =
            Editor.Editing.ObserveProperty(x => x.Errors)
                .Select(x => x.Count > 0)
                .ToReadOnlyReactivePropertySlim(false)
                .AddTo(_d);
        
        Fix = HasError.ToReactiveCommand()
            .WithSubscribe(() =>
            {
                // Rewrites the current Sym through FixSym, the same normalisation used for the
                // initial reading.
                Editor.Editing.Sym = HitVoiceSymbolHelper.FixSym(Editor.Editing.Sym);
            }, d => d.AddTo(_d)).AddTo(_d);

        
        Upsert = Editor.CanUpsert.ToReactiveCommand()
            .WithSubscribe(() =>
            {
                Editor.Upsert();
            }, d => d.AddTo(_d))
            .AddTo(_d);

        Remove = Editor.CanRemove.ToReactiveCommand()
            .WithSubscribe(() =>
            {
                Editor.Remove();
            }, d => d.AddTo(_d))
            .AddTo(_d);

        // Undo and Reset are both enabled only while the editor reports unsaved changes.
        Undo = Editor.HasChange.ToReactiveCommand()
            .WithSubscribe(() => { Editor.Undo(); }, d => d.AddTo(_d))
            .AddTo(_d);

        Reset = Editor.HasChange.ToReactiveCommand().WithSubscribe(() => { Editor.Reset(); }, d => d.AddTo(_d))
            .AddTo(_d);

        ShowImport = new ReactiveCommand()
            .WithSubscribe(OnShowImport)
            .AddTo(_d);

        // Enabled only while the list has at least one item; it starts enabled before the first
        // count arrives.
        ShowExport = Editor.Items.ObserveProperty(x => x.Count)
            .Select(x => x > 0)
            .ToReactiveCommand(true)
            .WithSubscribe(() =>
            {
                OnShowExport();
            })
            .AddTo(_d);


        PlayingBusyNotifier = new BusyNotifier();

        // Playback needs both a Sym that Validate reports no problems for and a player that can
        // play; CombineLatest waits for both sources before the initial true is replaced.
        TestPlay = (new[]
        {
            Editor.Editing.ObserveProperty(x => x.Sym).Select(s => !HitVoiceSymbolHelper.Validate(s).Any()),
            testPlay.CanTestPlaySymbol
        }).CombineLatestValuesAreAllTrue().ToReactiveCommand(true)
            .WithSubscribe(() => { testPlay.TestPlaySymbol(Editor.Editing.Sym); }).AddTo(_d);

        // Uses the same enable rule, which checks the editing Sym, but plays whatever string is
        // passed as the command parameter.
        TestPlayFragment = (new[]
        {
            Editor.Editing.ObserveProperty(x => x.Sym).Select(s => !HitVoiceSymbolHelper.Validate(s).Any()),
            testPlay.CanTestPlaySymbol
        }).CombineLatestValuesAreAllTrue().ToReactiveCommand<string>(true)
            .WithSubscribe(testPlay.TestPlaySymbol).AddTo(_d);


        CancelPlay = testPlay.CanCancel.ToReactiveCommand(true)
            .WithSubscribe(testPlay.Cancel).AddTo(_d);

        // Enabled only when Word has non-blank text. A null conversion result leaves the existing
        // Sym untouched.
        Convert = Editor.Editing.ObserveProperty(x => x.Word).Select(x => x.IsNotNullOrWhiteSpace())
            .ToReactiveCommand(true)
            .WithSubscribe(async () =>
            {
                var result = await _synthesizer.ConvertToSymbolAsync(Editor.Editing.Word, CancellationToken.None);

                if (result != null)
                {
                    Editor.Editing.Sym = result;
                }
            }).AddTo(_d);

        CollectionView = CollectionViewSource.GetDefaultView(Editor.Items);
        // Sorts by the nested property path Entity.Word, ascending, on the default view shared
        // with any other binding to Editor.Items.
        CollectionView.SortDescriptions.Add(new SortDescription("Entity.Word", ListSortDirection.Ascending));

        SearchWord = new ReactivePropertySlim<string>().AddTo(_d);
        SearchEnabled = new ReactivePropertySlim<bool>(false).AddTo(_d);


        static bool ApplyFilter(HitVoiceSymEntry e, string w)
        {
            // Splits the query on spaces and drops empty parts. For example, "ab cd" keeps an
            // entry only if "ab" and "cd" each occur in its Word or in its Sym.
            var words = w.Split(" ", StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);

            if (w.IsNullOrEmpty())
            {
                return true;
            }
            else
            {
                return words.All(x => e.Word.Contains(x) || e.Sym.Contains(x));
            }
        }

        void ApplyFilters(string word, bool enabled)
        {
            // The filter is set only when search is enabled and the word is non-empty; otherwise
            // it is cleared to null and every item shows.
            CollectionView.Filter = word is { Length: > 0 } && enabled
                ? o => o is SelectableItem<HitVoiceSymEntry> { Entity: var e } && ApplyFilter(e, word)
                : null;
        }

        // Both reactive properties emit their current value on subscription, so the filter is
        // applied at once and again on every change to either value. CollectionView must be
        // assigned before this line.
        SearchWord.CombineLatest(SearchEnabled).Subscribe(t => { ApplyFilters(t.Item1, t.Item2); }).AddTo(_d);
    }

    /// <summary>
    /// A field initializer, so it runs before the constructor body even though it is declared after
    /// it, and the AddTo calls above can use it.
    /// </summary>
    [IgnoreDataMember] private readonly CompositeDisposable _d = new();


    public DataStoreEditor<HitVoiceSymEntry, HitVoiceSymEntryEditor> Editor { get; }
    public ReadOnlyReactivePropertySlim<string> SaveButtonText { get; }
    public ReadOnlyReactivePropertySlim<bool> AllSelected { get; }
    public ReactiveCommand SelectAll { get; }

    public ReactiveCommand Fix { get; }
    public ReactiveCommand Upsert { get; }
    public ReactiveCommand Remove { get; }
    public ReactiveCommand Undo { get; }
    public ReactiveCommand Reset { get; }
    public ReactiveCommand ShowImport { get; }
    public ReactiveCommand ShowExport { get; }

    public BusyNotifier PlayingBusyNotifier { get; }

    public ReactiveCommand TestPlay { get; }
    public ReactiveCommand CancelPlay { get; }
    public ReactiveCommand<string> TestPlayFragment { get; }
    public ReactiveCommand Convert { get; }


    public ICollectionView CollectionView { get; }
    public ReactivePropertySlim<string> SearchWord { get; }
    public ReactivePropertySlim<bool> SearchEnabled { get; }

    /// <summary>
    /// A settable property, unlike the other reactive members, which are get-only.
    /// </summary>
    public ReadOnlyReactivePropertySlim<bool> HasError { get; set; }

    #region IDisposable Support

    /// <summary>
    /// Makes repeated Dispose calls do nothing after the first.
    /// </summary>
    [IgnoreDataMember] private bool disposedValue = false;

    private void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                // Only an explicit Dispose releases the subscriptions; the finalizer path skips
                // them because managed objects may already be finalized.
                _d.Dispose();
            }

            disposedValue = true;
        }
    }

    ~HitVoiceSymDictionaryControlViewModel()
    {
        Dispose(false);
    }

    public void Dispose()
    {
        Dispose(true);
        // The finalizer has nothing left to do after an explicit dispose, so it is suppressed.
        GC.SuppressFinalize(this);
    }

    #endregion
}
