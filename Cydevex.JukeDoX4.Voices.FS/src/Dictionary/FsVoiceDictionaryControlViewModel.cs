/*
 * Backs the voice dictionary editor view. The constructor seeds an entry editor from the editor
 * context's word and reading and wraps it in a DataStoreEditor over the context's data store.
 * Every command and derived property is built from the editor's observable state, so the commands
 * enable and disable as that state changes. All subscriptions are added to _d and released
 * together on Dispose. Items are shown through their default collection view, which is sorted by
 * word and filtered by the search inputs, while import and export go through file dialogs and the
 * JSON dictionary file.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Data;
using Microsoft.Extensions.Logging;
using Ookii.Dialogs.Wpf;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.EnumeratedType;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Text;
using Cydevex.Extensions.WPF.Dialogs;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Dictionary.Import;
using Cydevex.Voices.Dictionary.IO;
using Cydevex.Voices.FS;
using Cydevex.Voices.FS.Dictionary;
using Cydevex.Voices.FS.Parameters;
using Cydevex.JukeDoX.Dictionary;

namespace Cydevex.JukeDoX4.Voices.FS.Dictionary;

[Disposable("_d")]
[Logging("StaticLogger", "_logger")]
public sealed partial class FsVoiceDictionaryControlViewModel : BindableBase, IDisposable
{
    private readonly JsonDictionaryFile _dictionaryFile;

    private readonly FsVoiceTestPlay _fsVoiceTestPlay;

    private readonly IDictionaryImportDialogService _dictionaryImportDialogService;

    private readonly DictionaryEditorContext _dictionaryEditorContext;

    private readonly IDataStore _dataStoreContext;

    public FsVoiceDictionaryControlViewModel(JsonDictionaryFile dictionaryFile, FsVoiceTestPlay fsVoiceTestPlay, IDictionaryImportDialogService dictionaryImportDialogService, DictionaryEditorContext dictionaryEditorContext)
    {
        _dictionaryFile = dictionaryFile;
        _fsVoiceTestPlay = fsVoiceTestPlay;
        _dictionaryImportDialogService = dictionaryImportDialogService;
        _dictionaryEditorContext = dictionaryEditorContext;
        // Read once here; the entry editor and the import service both use this same store.
        _dataStoreContext = dictionaryEditorContext.VoiceDictionaryDataProvider.Value;
        var word = dictionaryEditorContext.Word.Value;
        // The word is fixed before the reading fallback below, so an empty reading takes on the
        // fixed word rather than the raw one.
        word = VoiceDictionaryEntryEditor.FixWord(word);

        // When Reading is null or empty the word is used instead, so word "abc" with reading ""
        // becomes reading "abc" before FixReading runs.
        var reading = dictionaryEditorContext.Reading.Value.IsNotNullOrEmpty() ? dictionaryEditorContext.Reading.Value : word;
        reading = VoiceDictionaryEntryEditor.FixReading(reading);
        // New entries start with ATTS_D_POS_KOYU_MEISI as their kind.
        var editor = new VoiceDictionaryEntryEditor(word, reading, UserDicWordKind.ATTS_D_POS_KOYU_MEISI);
        Editor = new DataStoreEditor<VoiceDictionaryEntry, VoiceDictionaryEntryEditor>(_dataStoreContext, editor).AddTo(_d);

        // Seeded with the current mode's display name so the button has text before Mode emits
        // again.
        SaveButtonText = Editor.Mode
            .Select(x => x.GetDisplayName())
            .ToReadOnlyReactivePropertySlim(Editor.Mode.Value.GetDisplayName())
            .AddTo(_d);


        // Each change to an item's Selected flag recomputes the whole check. All() is true on an
        // empty list, so AllSelected reads true when there are no items.
        AllSelected = Editor.Items.ObserveElement((e, o) => e.ObserveProperty(x => x.Selected).Select(_ => e).Subscribe(o))
            .Select(_ => Editor.Items.All(x => x.Selected))
            .ToReadOnlyReactivePropertySlim(Editor.Items.All(x => x.Selected))
            .AddTo(_d);

        SelectAll = new ReactiveCommand()
            .WithSubscribe(() =>
            {
                // Acts as a toggle: if every item is selected all are cleared, otherwise all are
                // selected. On an empty list nothing changes.
                if (Editor.Items.All(d => d.Selected))
                    foreach (var item in Editor.Items)
                        item.Selected = false;
                else
                    foreach (var item in Editor.Items)
                        item.Selected = true;
            }, d => d.AddTo(_d))
            .AddTo(_d);

        Upsert = Editor.CanUpsert
            .ToReactiveCommand()
            .WithSubscribe(() => Editor.Upsert(), d => d.AddTo(_d))
            .AddTo(_d);

        Remove = Editor.CanRemove
            .ToReactiveCommand()
            .WithSubscribe(() => Editor.Remove(), d => d.AddTo(_d))
            .AddTo(_d);

        // Undo and Reset share HasChange, so both are enabled and disabled together.
        Undo = Editor.HasChange
            .ToReactiveCommand()
            .WithSubscribe(() => Editor.Undo(), d => d.AddTo(_d))
            .AddTo(_d);

        Reset = Editor.HasChange
            .ToReactiveCommand()
            .WithSubscribe(() => Editor.Reset(), d => d.AddTo(_d))
            .AddTo(_d);

        ShowImport = new ReactiveCommand()
            .WithSubscribe(OnShowImport)
            .AddTo(_d);

        // Export is enabled only while Items holds at least one entry, and it follows Count as
        // items are added or removed.
        ShowExport = Editor.Items.ObserveProperty(x => x.Count)
            .Select(x => x > 0)
            .ToReactiveCommand()
            .WithSubscribe(OnShowExport)
            .AddTo(_d);

        // Test play needs both conditions at once: the editing reading passes ReadingValidator
        // with no errors, and the player reports it can play.
        TestPlay = new[]
            {
                Editor.Editing.ObserveProperty(x => x.Reading)
                    .Select(x => ReadingValidator.Validate(x).IsEmpty()),
                fsVoiceTestPlay.CanTestPlayReading
            }
            .CombineLatestValuesAreAllTrue()
            .ToReactiveCommand()
            .WithSubscribe(() => fsVoiceTestPlay.TestPlayReading(Editor.Editing.Reading))
            .AddTo(_d);
        CancelPlay = fsVoiceTestPlay.CanCancel
            .ToReactiveCommand()
            .WithSubscribe(fsVoiceTestPlay.Cancel)
            .AddTo(_d);

        // WPF returns the same default view for the same collection, so this sort and the filter
        // set in Search apply to every binding to Editor.Items.
        CollectionView = CollectionViewSource.GetDefaultView(Editor.Items);
        CollectionView.SortDescriptions.Add(new SortDescription("Entity.Word", ListSortDirection.Ascending));
        SearchWord = new ReactivePropertySlim<string>().AddTo(_d);
        SearchEnabled = new ReactivePropertySlim<bool>().AddTo(_d);
        // ReactivePropertySlim pushes its current value on subscribe, so Search runs at once with
        // (null, false) and the view starts unfiltered.
        SearchWord.CombineLatest(SearchEnabled).Subscribe(t => Search(t.Item1, t.Item2)).AddTo(_d);
    }

    /// <summary>
    /// ATTS_D_POS_FIND_ALL (no kind) is kept out of the kinds the user can pick.
    /// </summary>
    public UserDicWordKind[] Kinds { get; } = Enum.GetValues<UserDicWordKind>().Where(x => x is not UserDicWordKind.ATTS_D_POS_FIND_ALL).ToArray();

    public DataStoreEditor<VoiceDictionaryEntry, VoiceDictionaryEntryEditor> Editor { get; }

    public ReadOnlyReactivePropertySlim<string> SaveButtonText { get;  }

    public ReadOnlyReactivePropertySlim<bool> AllSelected { get; }

    public ReactiveCommand SelectAll { get; }

    public ReactiveCommand Upsert { get; }

    public ReactiveCommand Remove { get; }

    public ReactiveCommand Undo { get; }

    public ReactiveCommand Reset { get; }

    public ReactiveCommand ShowImport { get; }

    public ReactiveCommand ShowExport { get; }

    public ReactiveCommand TestPlay { get; }

    public ReactiveCommand CancelPlay { get; }

    public ICollectionView CollectionView { get; }

    public ReactivePropertySlim<string> SearchWord { get; }

    public ReactivePropertySlim<bool> SearchEnabled { get; }

    /// <summary>
    /// Writes every item's entity, selected or not. Nothing is written when the dialog is cancelled
    /// and the file name comes back null.
    /// </summary>
    private async void OnShowExport()
    {
        var fileName = WpfFileDialog.ShowSaveFileDialog(dialog =>
        {
            dialog.Title = "エクスポート辞書ファイル選択";
            dialog.Filter = "辞書ファイル|*.json";
            dialog.FileName = "JukeDoX4個人向け日本語音声辞書.json";
            dialog.AddExtension = true;
            dialog.DefaultExt = ".json";
        });
        if (fileName == null) return;
        var entries = Editor.Items.Select(x => x.Entity).ToArray();
        await _dictionaryFile.WriteAsync(entries, fileName, CancellationToken.None);
    }

    [SuppressMessage("ReSharper", "AsyncVoidMethod")]
    private async void OnShowImport()
    {
        // Import runs in three steps: read the chosen export files, convert them against the
        // current store, then let the user pick an action. Entries are imported only when that
        // dialog returns a non-null choice.
        var imports = await _dictionaryImportDialogService.OpenDictionaryExportFile().ToArrayAsync();
        if (imports?.Length <= 0) return;
        IDictionaryImportService import = new VoiceDictionaryImportService(_dataStoreContext);
        var importEntries = await import.Convert(imports, CancellationToken.None).ToArrayAsync();
        var selected = _dictionaryImportDialogService.ShowSelectImportActionDialog(importEntries);
        if (selected is not null) await import.Import(selected, CancellationToken.None);
    }

    private void Search(string word, bool enabled)
    {
        // A filter is applied only when a word is present and search is enabled; otherwise the
        // filter is cleared to null and every item shows.
        CollectionView.Filter = !string.IsNullOrEmpty(word) && enabled
            ? new Predicate<object>(o => o is SelectableItem<VoiceDictionaryEntry> { Entity: var e } && Search(e, word))
            : null;
    }

    private static bool Search(VoiceDictionaryEntry e, string w)
    {
        // Terms are split on spaces. Every term must appear in the word, the reading or the kind's
        // display text, so "ab cd" matches Word "abc" with Reading "xcd". Contains is ordinal and
        // case-sensitive.
        var words = w.Split(" ", StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
        if (w.IsNullOrEmpty()) return true;
        return words.All(x => e.Word.Contains(x) || e.Reading.Contains(x) || e.Kind.ToDisplayString().Contains(x));
    }
}
