/*
 * Backs a WPF editor for a voice-synthesis user dictionary. It builds a DataStoreEditor over the
 * data store taken from the shared DictionaryEditorContext, seeded with that context's current
 * word and reading. The editor's operations are exposed as ReactiveCommands whose enabled state
 * follows the editor's observables. A collection view over the editor's items is sorted by word
 * and narrowed by a search box, while select-all, test playback, and JSON import and export all
 * work on the same item list. The reactive objects created here are added to the _d collection
 * named in the Disposable attribute.
 */
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Data;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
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
using Cydevex.JukeDoX.Dictionary;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Dictionary.Import;
using Cydevex.Voices.Dictionary.IO;
using Cydevex.Voices.HitVoice;
using Cydevex.Voices.HitVoice.Dictionary;
using Cydevex.Voices.HitVoice.PInvoke;
using Cydevex.Voices.HitVoice.Settings;

namespace Cydevex.JukeDoX4.Voices.HitVoice.Dictionary;

[Disposable("_d")]
[Logging("StaticLogger", "_logger")]
public sealed partial class HitVoiceDictionaryControlViewModel : BindableBase, IDisposable
{
    private readonly IOptionsMonitor<HitVoiceSetting> _settingSynchronizer;
    private readonly PInvokeHitVoiceSynthesizeEngine _synthesizer;
    private readonly JsonDictionaryFile _dictionaryFileWriter;
    private readonly IDictionaryImportDialogService _dictionaryImportDialogService;
    private readonly DictionaryEditorContext _dictionaryEditorContext;
    /// <summary>
    /// Read once from the context's VoiceDictionaryDataProvider at construction; the editor and the
    /// import service both work on this same store instance.
    /// </summary>
    private readonly IDataStore _dataStoreContext;
    public HitVoiceHinshi[] Kinds { get; }
    public DataStoreEditor<HitVoiceEntry, HitVoiceEntryEditor> Editor { get; }
    public ReadOnlyReactivePropertySlim<string> SaveButtonText { get; }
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

    public HitVoiceDictionaryControlViewModel(
        IOptionsMonitor<HitVoiceSetting> settingSynchronizer,
        PInvokeHitVoiceSynthesizeEngine synthesizer,
        JsonDictionaryFile dictionaryFileWriter,
        HitVoiceTestPlay testPlay,
        IDictionaryImportDialogService dictionaryImportDialogService,
        DictionaryEditorContext dictionaryEditorContext)
    {
        // Enum.GetValues returns the values sorted by their underlying numeric value, so the
        // choices follow that order.
        this.Kinds = Enum.GetValues<HitVoiceHinshi>().ToArray();
        this._settingSynchronizer = settingSynchronizer;
        this._synthesizer = synthesizer;
        this._dictionaryFileWriter = dictionaryFileWriter;
        this._dictionaryImportDialogService = dictionaryImportDialogService;
        this._dictionaryEditorContext = dictionaryEditorContext;
        this._dataStoreContext = dictionaryEditorContext.VoiceDictionaryDataProvider.Value;
        // The initial entry always starts as 普通名詞; the word and reading are fixed for that part
        // of speech before the editor sees them.
        string word = HitVoiceEntryEditor.FixWord(dictionaryEditorContext.Word.Value, HitVoiceHinshi.普通名詞);
        // When the context's reading is null or empty, the already fixed word stands in as the
        // reading before FixReading runs on it.
        string reading = HitVoiceEntryEditor.FixReading((dictionaryEditorContext.Reading.Value.IsNotNullOrEmpty() ? dictionaryEditorContext.Reading.Value : word), HitVoiceHinshi.普通名詞);
        HitVoiceEntryEditor entryEditor = new HitVoiceEntryEditor(word, reading, HitVoiceHinshi.普通名詞, new WordOption());
        this.Editor = new DataStoreEditor<HitVoiceEntry, HitVoiceEntryEditor>(this._dataStoreContext, entryEditor).AddTo(this._d);
        CollectionViewSource.GetDefaultView(this.Editor.Items).SortDescriptions.Add(new SortDescription("Entity.Word", ListSortDirection.Ascending));
        // The seed value is the current mode's display name, so the button has text before Mode
        // emits any change.
        this.SaveButtonText = this.Editor.Mode
            .Select(x => x.GetDisplayName())
            .ToReadOnlyReactivePropertySlim<string>(this.Editor.Mode.Value.GetDisplayName())
            .AddTo(this._d);
        // Each item's Selected changes are merged, and every change recomputes All over the whole
        // list. All returns true on an empty list, so an empty dictionary reads as all selected.
        this.AllSelected = this.Editor.Items
            .ObserveElement<SelectableItem<HitVoiceEntry>>((e, o) => e.ObserveProperty(x => x.Selected).Select(_ => e).Subscribe(o))
            .Select(_ => this.Editor.Items.All(x => x.Selected))
            .ToReadOnlyReactivePropertySlim<bool>(this.Editor.Items.All(x => x.Selected))
            .AddTo(this._d);
        this.SelectAll = new ReactiveCommand().WithSubscribe(() =>
        {
            // The command works as a toggle: when every item is already selected it clears them
            // all, otherwise it selects them all. On an empty list All is true, so the clearing
            // loop runs zero times.
            if (this.Editor.Items.All(x => x.Selected))
            {
                foreach (SelectableItem<HitVoiceEntry> item in this.Editor.Items)
                    item.Selected = false;
            }
            else
            {
                foreach (SelectableItem<HitVoiceEntry> item in this.Editor.Items)
                    item.Selected = true;
            }
        }, x => x.AddTo(this._d)).AddTo(this._d);
        // Upsert and Remove take their enabled state from the editor's CanUpsert and CanRemove
        // streams.
        this.Upsert = this.Editor.CanUpsert.ToReactiveCommand().WithSubscribe(() => this.Editor.Upsert(), d => d.AddTo(this._d)).AddTo(this._d);
        this.Remove = this.Editor.CanRemove.ToReactiveCommand().WithSubscribe(() => this.Editor.Remove(), d => d.AddTo(this._d)).AddTo(this._d);
        // Undo and Reset are both enabled only while HasChange is true.
        this.Undo = this.Editor.HasChange.ToReactiveCommand().WithSubscribe(() => this.Editor.Undo(), d => d.AddTo(this._d)).AddTo(this._d);
        this.Reset = this.Editor.HasChange.ToReactiveCommand().WithSubscribe(() => this.Editor.Reset(), d => d.AddTo(this._d)).AddTo(this._d);
        this.ShowImport = new ReactiveCommand().WithSubscribe(this.OnShowImport).AddTo(this._d);
        // Export is enabled only while the item list has at least one entry.
        this.ShowExport = this.Editor.Items
            .ObserveProperty(x => x.Count)
            .Select(x => x > 0)
            .ToReactiveCommand()
            .WithSubscribe(this.OnShowExport)
            .AddTo(this._d);
        // Test play is enabled only when two conditions hold together. ValidateReading must return
        // no results for the edited entry's current Reading and Hinshi, and testPlay must report
        // that it can play. Changing either Reading or Hinshi re-runs the validation.
        this.TestPlay = new IObservable<bool>[]
            {
                this.Editor.Editing.ObserveProperty(x => x.Reading)
                    .CombineLatest(
                        this.Editor.Editing.ObserveProperty(x => x.Hinshi),
                        new Func<string, HitVoiceHinshi, IEnumerable<HitVoiceDictionaryValidationResult>>(HitVoiceDictionaryValidator.ValidateReading))
                    .Select(x => x.IsEmpty<HitVoiceDictionaryValidationResult>()),
                testPlay.CanTestPlaySymbol,
            }
            .CombineLatestValuesAreAllTrue()
            .ToReactiveCommand()
            .WithSubscribe(() => testPlay.TestPlaySymbol(this.Editor.Editing.Reading))
            .AddTo(this._d);
        // Cancel is enabled only while testPlay reports that a playback can be cancelled.
        this.CancelPlay = testPlay.CanCancel.ToReactiveCommand().WithSubscribe(testPlay.Cancel).AddTo(this._d);
        this.CollectionView = CollectionViewSource.GetDefaultView(this.Editor.Items);
        this.CollectionView.SortDescriptions.Add(new SortDescription("Entity.Word", ListSortDirection.Ascending));
        this.SearchWord = new ReactivePropertySlim<string>().AddTo(this._d);
        this.SearchEnabled = new ReactivePropertySlim<bool>(false).AddTo(this._d);
        // A filter is set only when search is enabled and the word is non-empty. Because & binds
        // tighter than &&, the test reads as word != null && (Length > 0 & enabled). In every
        // other case Filter is null and all items show.
        ObservableEx.CombineLatest(this.SearchWord, this.SearchEnabled).Subscribe(t =>
        {
            (string word, bool enabled) = t;
            this.CollectionView.Filter = word != null && word.Length > 0 & enabled
                ? new Predicate<object>(o => o is SelectableItem<HitVoiceEntry> { Entity: var hitVoiceEntry } && IsContainsWord(hitVoiceEntry, word))
                : null;
        }).AddTo(this._d);

        // The search text is split on spaces into trimmed, non-empty terms, and every term must
        // occur in the entry's word, its reading or its part-of-speech display name. For example,
        // with "あ い", an entry matches when "あ" occurs in one of those fields and "い" occurs in
        // one of them.
        static bool IsContainsWord(HitVoiceEntry entry, string word)
        {
            string[] words = word.Split(" ", StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            if (word.IsNullOrEmpty<char>())
                return true;
            return words.All(x => entry.Word.Contains(x) || entry.Reading.Contains(x) || (entry.Hinshi.GetDisplayName()?.Contains(x) ?? false));
        }
    }

    /// <summary>
    /// Async void, so an exception thrown by WriteAsync is not returned to the command that invoked
    /// this handler.
    /// </summary>
    private async void OnShowExport()
    {
        string? fileName = WpfFileDialog.ShowSaveFileDialog(dialog =>
        {
            dialog.Title = "エクスポート辞書ファイル選択";
            dialog.Filter = "辞書ファイル|*.json";
            dialog.FileName = "JukeDoX4法人向け日本語音声辞書.json";
            dialog.AddExtension = true;
            dialog.DefaultExt = ".json";
        });
        // The dialog returns null when the user cancels, and nothing is written.
        if (fileName == null)
            return;
        // Exports every entity in Editor.Items, including items the search filter currently hides,
        // since it reads the list and not the CollectionView.
        HitVoiceEntry[] entries = this.Editor.Items.Select(x => x.Entity).ToArray();
        await this._dictionaryFileWriter.WriteAsync(entries, fileName, CancellationToken.None);
    }

    private async void OnShowImport()
    {
        // The dialog's entry stream is fully buffered into an array, and an empty result ends the
        // import.
        IImportableDictionaryEntry[] entries = await this._dictionaryImportDialogService.OpenDictionaryExportFile().ToArrayAsync(default(CancellationToken));
        if (entries != null && entries.Length <= 0)
            return;
        // The import service works on the same data store as the editor. Convert turns the raw
        // entries into import entries, the user then picks which ones to apply, and a null
        // selection means nothing is imported.
        IDictionaryImportService service = new HitVoiceDictionaryImportService(this._dataStoreContext);
        IImportEntry[] importEntries = await service.Convert(entries, CancellationToken.None).ToArrayAsync(default(CancellationToken));
        IReadOnlyList<IImportEntry> selected = this._dictionaryImportDialogService.ShowSelectImportActionDialog(importEntries);
        if (selected != null)
            await service.Import(selected, CancellationToken.None);
    }
}
