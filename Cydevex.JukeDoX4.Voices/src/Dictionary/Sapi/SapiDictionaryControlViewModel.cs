/*
 * Backs a WPF editor for SAPI dictionary entries: the constructor builds a DataStoreEditor over
 * the store taken from the shared editor context, then derives the view's reactive properties and
 * commands from that editor's state. Upsert, Remove, Undo and Reset forward to the editor and are
 * enabled by its CanUpsert, CanRemove and HasChange streams. Test playback speaks the edited
 * reading through VoiceTestPlay, while import and export move entries between JSON files and the
 * store through dialogs. The item list is shown through the default collection view, sorted by
 * word and refiltered whenever the search word or search switch changes. Commands and
 * subscriptions are collected in _d.
 */
using System.ComponentModel;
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
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Text;
using Cydevex.Extensions.WPF.Dialogs;
using Cydevex.JukeDoX.Dictionary;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices;
using Cydevex.Voices.Dictionary.Import;
using Cydevex.Voices.Dictionary.IO;
using Cydevex.Voices.Dictionary.Sapi;
using Cydevex.Voices.Synthesize;
using Cydevex.Extensions.Languages;
using IDisposable = System.IDisposable;

namespace Cydevex.JukeDoX4.Voices.Dictionary.Sapi;

/// <summary>
/// WindowsTTS 辞書エディタViewModel
/// </summary>
[Logging]
[Disposable]
public sealed partial class SapiDictionaryControlViewModel : BindableBase, IDisposable
{
    private readonly VoiceTestPlay _simpleSynthesizer;
    private readonly JsonDictionaryFile _dictionaryFile;
    private readonly IDictionaryImportDialogService _dictionaryImportDialogService;
    private readonly DictionaryEditorContext _dictionaryEditorContext;
    private readonly IDataStore _dataStoreContext;

    public SapiDictionaryControlViewModel(
        CompositeVoiceRegistry languageProvider,
        VoiceTestPlay simpleSynthesizer,
        JsonDictionaryFile dictionaryFile,
        IDictionaryImportDialogService dictionaryImportDialogService,
        DictionaryEditorContext dictionaryEditorContext
        )
    {
        _simpleSynthesizer = simpleSynthesizer;
        _dictionaryFile = dictionaryFile;
        _dictionaryImportDialogService = dictionaryImportDialogService;
        _dictionaryEditorContext = dictionaryEditorContext;
        // Construction fails with InvalidOperationException when the context has no data provider,
        // because the editor, import and export all depend on this store.
        _dataStoreContext = dictionaryEditorContext.VoiceDictionaryDataProvider.Value ?? throw new InvalidOperationException();

        // Appends the All tag to the registry's languages and removes duplicates with the language
        // tag comparer, so All appears once even if the registry already lists it; the same
        // projection runs on the current value to seed the property before the first change.
        Languages = languageProvider.Languages.Select(x => x.Append(KnownLanguageTags.All).Distinct(LanguageTagEqualityComparer.Instance).ToList().AsReadOnly())
            .ToReadOnlyReactivePropertySlim<IReadOnlyList<LanguageTag>>(languageProvider.Languages.Value.Append(KnownLanguageTags.All).Distinct(LanguageTagEqualityComparer.Instance).ToList().AsReadOnly())
            .AddTo(_d);

        // The entry being edited starts from the word and reading currently held by the shared
        // context, with English as its language and null as its last argument.
        var word = _dictionaryEditorContext.Word.Value;
        var reading = dictionaryEditorContext.Reading.Value;
        var editing = new SapiEntryEditor(word, reading, KnownLanguageTags.English, null);
        Editor = new DataStoreEditor<SapiEntry, SapiEntryEditor>(_dataStoreContext, editing).AddTo(_d);
        // The button label follows the display name of the editor's mode and is seeded from the
        // current mode.
        SaveButtonText = Editor.Mode.Select(x => x.GetDisplayName()).ToReadOnlyReactivePropertySlim(Editor.Mode.Value.GetDisplayName()).AddTo(_d);
        // ObserveElement subscribes to each item's Selected changes, and any change recomputes
        // whether all items are selected; with no items, All returns true, so the property is true
        // for an empty list.
        AllSelected = Editor.Items
            .ObserveElement((item, observer) => item.ObserveProperty(x => x.Selected).Select(_ => item).Subscribe(observer))
            .Select(_ => Editor.Items.All(x => x.Selected))
            .ToReadOnlyReactivePropertySlim(Editor.Items.All(x => x.Selected)).AddTo(_d);

        SelectAll = new ReactiveCommand().WithSubscribe(() =>
        {
            // Acts as a toggle: only when every item is selected does it clear them all; otherwise
            // it selects all, so 2 of 3 selected becomes 3 of 3.
            if (Editor.Items.All(x => x.Selected))
            {
                foreach (var item in Editor.Items) item.Selected = false;
            }
            else
            {
                foreach (var item in Editor.Items) item.Selected = true;
            }
        }, x => x.AddTo(_d)).AddTo(_d);

        // Undo and Reset share the HasChange stream, so both become available at the same moment.
        Upsert = Editor.CanUpsert.ToReactiveCommand()
            .WithSubscribe(() => Editor.Upsert(), d => d.AddTo(_d)).AddTo(_d);
        Remove = Editor.CanRemove.ToReactiveCommand()
            .WithSubscribe(() => Editor.Remove(), d => d.AddTo(_d)).AddTo(_d);
        Undo = Editor.HasChange.ToReactiveCommand()
            .WithSubscribe(() => Editor.Undo(), d => d.AddTo(_d)).AddTo(_d);
        Reset = Editor.HasChange.ToReactiveCommand()
            .WithSubscribe(() => Editor.Reset(), d => d.AddTo(_d)).AddTo(_d);

        // Enabled only while the edited reading is non-empty and the synthesizer reports it can
        // play; CombineLatestValuesAreAllTrue requires both latest values to be true.
        TestPlay = new IObservable<bool>[]
            {
                Editor.Editing.ObserveProperty(x => x.Reading).Select(x => x.Length > 0),
                _simpleSynthesizer.CanTestPlay,
            }
            .CombineLatestValuesAreAllTrue()
            .ToReactiveCommand()
            .WithSubscribe(() =>
            {
                // Reading and Language are read when the command runs, so playback uses the values
                // being edited at that moment.
                _simpleSynthesizer.TestPlay(Editor.Editing.Reading, new SimpleSynthesizerOption(Editor.Editing.Language));
            })
            .AddTo(_d);
        CancelPlay = _simpleSynthesizer.CanCancel
            .ToReactiveCommand()
            .WithSubscribe(_simpleSynthesizer.Cancel)
            .AddTo(_d);

        ShowImport = new ReactiveCommand().WithSubscribe(OnShowImport).AddTo(_d);
        // Export is enabled only while the list holds at least one item.
        ShowExport = Editor.Items.ObserveProperty(x => x.Count)
            .Select(x => x > 0)
            .ToReactiveCommand()
            .WithSubscribe(OnShowExport)
            .AddTo(_d);

        // The default view is shared by every binding to the same Items collection, so the sort
        // and filter set here apply to all of them; the sort uses the nested path Entity.Word.
        CollectionView = CollectionViewSource.GetDefaultView(Editor.Items);
        CollectionView.SortDescriptions.Add(new SortDescription("Entity.Word", ListSortDirection.Ascending));
        SearchWord = new ReactivePropertySlim<string?>().AddTo(_d);
        SearchEnabled = new ReactivePropertySlim<bool>().AddTo(_d);
        // ReactivePropertySlim sends its current value on subscribe, so this runs once at once
        // with null and false, leaving the view unfiltered.
        SearchWord.CombineLatest(SearchEnabled)
            .Subscribe(t => { AddSearchFilter(t.Item1, t.Item2); })
            .AddTo(_d);
    }

    /// <summary>
    /// 使用可能な言語の一覧を取得する
    /// </summary>
    public ReadOnlyReactivePropertySlim<IReadOnlyList<LanguageTag>> Languages { get; }

    /// <summary>
    /// 編集用モデル
    /// </summary>
    public DataStoreEditor<SapiEntry, SapiEntryEditor> Editor { get; }

    /// <summary>
    /// 保存方法テキスト
    /// </summary>
    public ReadOnlyReactivePropertySlim<string> SaveButtonText { get; }

    /// <summary>
    /// 全てが選択されているかどうか
    /// </summary>
    public ReadOnlyReactivePropertySlim<bool> AllSelected { get; }

    /// <summary>
    /// 全て選択/解除コマンド
    /// </summary>
    public ReactiveCommand SelectAll { get; }

    /// <summary>
    /// 保存コマンド
    /// </summary>
    public ReactiveCommand Upsert { get; }

    /// <summary>
    /// 削除コマンド
    /// </summary>
    public ReactiveCommand Remove { get; }

    /// <summary>
    /// 元に戻すコマンド
    /// </summary>
    public ReactiveCommand Undo { get; }

    /// <summary>
    /// リセットコマンド
    /// </summary>
    public ReactiveCommand Reset { get; }

    /// <summary>
    /// テスト再生コマンド
    /// </summary>
    public ReactiveCommand TestPlay { get; }

    /// <summary>
    /// 再生キャンセルコマンド
    /// </summary>
    public ReactiveCommand CancelPlay { get; }

    /// <summary>
    /// 辞書インポート表示コマンド
    /// </summary>
    public ReactiveCommand ShowImport { get; }

    /// <summary>
    /// 辞書エクスポート表示コマンド
    /// </summary>
    public ReactiveCommand ShowExport { get; }

    /// <summary>
    /// 辞書一覧用のCollectionViewSource
    /// </summary>
    public ICollectionView CollectionView { get; }

    /// <summary>
    /// 辞書一覧検索語句
    /// </summary>
    public ReactivePropertySlim<string?> SearchWord { get; }

    /// <summary>
    /// 辞書一覧検索有効
    /// </summary>
    public ReactivePropertySlim<bool> SearchEnabled { get; }

    private async void OnShowExport()
    {
        var fn = WpfFileDialog.ShowSaveFileDialog(dialog =>
        {
            dialog.Title = "エクスポート辞書ファイル選択";
            dialog.Filter = "辞書ファイル|*.json";
            dialog.FileName = "JukeDoX4SAPI辞書.json";
            dialog.AddExtension = true;
            dialog.DefaultExt = ".json";
        });

        // A null file name means the dialog was cancelled, and nothing is written.
        if (fn is not null)
        {
            // Takes every item in the editor, including ones hidden by the search filter and
            // whatever their selection state.
            var entries = Editor.Items
                .Select(x => x.Entity)
                .ToArray();
            await _dictionaryFile.WriteAsync(entries, fn, CancellationToken.None);
        }
    }

    private async void OnShowImport()
    {
        var entries = await _dictionaryImportDialogService.OpenDictionaryExportFile().ToArrayAsync();

        // A null or empty result stops here, before any conversion or dialog.
        if (entries is not null && 0 < entries.Length)
        {
            // The import service is bound to the same store as the editor; the user picks from the
            // converted items, and a null choice imports nothing.
            IDictionaryImportService service = new SapiDictionaryImportService(_dataStoreContext);
            var importable = await service.Convert(entries, CancellationToken.None).ToArrayAsync();
            var selected = _dictionaryImportDialogService.ShowSelectImportActionDialog(importable);
            if (selected is not null)
                await service.Import(selected, CancellationToken.None);
        }
    }

    /// <summary>
    /// A filter is installed only when search is enabled and the word is non-empty; otherwise
    /// clearing Filter shows every item again.
    /// </summary>
    private void AddSearchFilter(string? word, bool enabled)
    {
        if (!string.IsNullOrEmpty(word) && enabled)
        {
            // Any object that is not a SelectableItem<SapiEntry> is hidden while the filter is
            // active.
            CollectionView.Filter =
                o => o is SelectableItem<SapiEntry> { Entity: var entry } && IsMatchSearchWord(entry, word);
        }
        else
        {
            CollectionView.Filter = null;
        }
    }

    /// <summary>
    /// 検索語句がエントリに一致するかどうかを判定する
    /// </summary>
    /// <param name="e">検索対象のエントリ</param>
    /// <param name="w">検索語句</param>
    /// <returns>一致する場合 true を返し、一致しない場合 falseを返す</returns>
    internal static bool IsMatchSearchWord(SapiEntry e, string w)
    {
        // Splitting on spaces with trimming and empty entries removed turns "ab  cd" into two
        // patterns, and every pattern must occur in the word, the reading or the language display
        // text; a search of only spaces yields no patterns, so All returns true.
        string[] patterns = w.Split(" ", StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
        if (StringExtension.IsNullOrEmpty(w))
            return true;

        return patterns.All(x => e.Word.Contains(x) || e.Reading.Contains(x) || e.Language.DisplayString.Contains(x));
    }
}
