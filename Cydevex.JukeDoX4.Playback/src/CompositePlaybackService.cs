/*
 * Exposes the player's playback commands as procedures, each paired with a reactive enabling
 * condition. The commands cover the file list, text chapters, tables, the text editor, the table
 * editor, automatic play and history replay. The constructor builds those conditions from the
 * authentication lock, the process lock and the selection state of the file, document, chapter and
 * table contexts, and registers every subscription in _d. Each Core method re-reads the same
 * state, builds a PlayParameter and a PlayPoint, and runs LowLevelPlay inside a
 * PlaybackService.Start scope. Saved positions come back as TempProcedure wrappers that feed the
 * history lists and the latest-history command.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.Messaging;
using Cydevex.Documents;
using System.Runtime.Serialization.Json;
using Reactive.Bindings;
using Cydevex.Documents.DataModel;
using Cydevex.Documents.Editor;
using Cydevex.Extensions.Diagnostics;
using Reactive.Bindings.Extensions;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Extensions;
using Cydevex.Extensions.Collections.Bidimensional;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.Modularity;
using Cydevex.Extensions.Processing;
using Cydevex.Extensions.Reactive;
using Cydevex.JukeDoX.FileList;
using Cydevex.JukeDoX.Playback;
using Cydevex.JukeDoX4.Playback.LowLevel;
using Cydevex.JukeDoX4.Playback.PositionSaving;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Primitives;
using Cydevex.JukeDoX4.Playback.Setting;
using Cydevex.Voices.Setting;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Extensions.Windows.Audio;
using System;
using Microsoft.Extensions.Logging;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.JukeDoX4.Playback;

[Logging("StaticLogger", "_logger")]
[Disposable("_d")]
public sealed partial class CompositePlaybackService : IPlayService
{
    /// <summary>
    /// Its CanPlay property is the first input of every command gate and is re-read at the start of
    /// every Core method, which returns without playing while it is false.
    /// </summary>
    private readonly IPlaybackFunctionLock _authentication;
    /// <summary>
    /// IsRunning is negated into notRunning for the gates, and every Core method also returns early
    /// while it is true, so no playback starts while the lock process is marked running.
    /// </summary>
    private readonly ILockProcessService _lockService;
    /// <summary>
    /// Supplies the current file for the commands that act on the selected file; the Specified and
    /// history variants look the file up in _fileListItemCollection instead.
    /// </summary>
    private readonly FileListSelector _fileListSelector;
    private readonly IDocumentContext _documentContext;
    /// <summary>
    /// The same context also serves as the text editor source: Text, AfterCaret and SelectedText
    /// are all read from it.
    /// </summary>
    private readonly ITextDocumentContext _chapterSelector;
    /// <summary>
    /// Besides the table chapter lists it supplies the table editor's CurrentPosition and
    /// SelectedPositions, and it is cast to IDocumentContext in the table selector commands.
    /// </summary>
    private readonly ITableDocumentContext _tableSelector;
    private readonly FileListItemCollection _fileListItemCollection;
    /// <summary>
    /// Start() opens the scope each playback runs in, and its CancellationToken value is handed to
    /// LowLevelPlay on every call.
    /// </summary>
    private readonly PlaybackService _playbackService;
    /// <summary>
    /// Passed as a whole into every PlayParameter, including history replays, so playback receives
    /// the options monitor itself rather than one read of its value.
    /// </summary>
    private readonly IOptionsMonitor<PlaybackOption> _settingManager;
    /// <summary>
    /// SaveModel backs all history lists; SaveLastPlay is called after a play only when the result
    /// has SaveOnFinish set.
    /// </summary>
    private readonly LastPositionSaveService _saveService;
    /// <summary>
    /// Performs the actual playback for every command; each call gets a parameter, a start point
    /// and a cancellation token and returns a result.
    /// </summary>
    private readonly LowLevelPlay _lowLevelPlay;

    public CompositePlaybackService(IPlaybackFunctionLock authentication,
        ILockProcessService lockService,
        FileListItemCollection fileListItemCollection,
        FileListSelector fileListSelector,
        IDocumentContext documentContext,
        ITextDocumentContext chapterSelector,
        ITableDocumentContext tableSelector,
        PlaybackService playbackService,
        IOptionsMonitor<PlaybackOption> settingManager,
        LastPositionSaveService saveService,
        LowLevelPlay lowLevelPlay)
    {
        _authentication = authentication;
        _lockService = lockService;
        _fileListSelector = fileListSelector;
        _documentContext = documentContext;
        _chapterSelector = chapterSelector;
        _tableSelector = tableSelector;
        _fileListItemCollection = fileListItemCollection;
        _playbackService = playbackService;
        _settingManager = settingManager;
        _saveService = saveService;
        _lowLevelPlay = lowLevelPlay;

        // The can-execute conditions below are built from these boolean streams; every derived
        // property is added to _d, so its subscription ends when the service is disposed.
        var anySelected = fileListItemCollection.AnySelected;
        var canPlay = _authentication.CanPlay;
        // Negated so that it can be combined with the other inputs, which all read true when
        // playback should be allowed.
        var notRunning = _lockService.IsRunning.Select(x => !x).ToReadOnlyReactivePropertySlim().AddTo(_d);
        // A selected document or chapter is any non-null value; these projections turn the
        // selections into flags.
        var documentSelected = documentContext.SelectedDocument.Select(x => x is not null).ToReadOnlyReactivePropertySlim().AddTo(_d);
        var chapterSelected = documentContext.SelectedChapter.Select(x => x is not null).ToReadOnlyReactivePropertySlim().AddTo(_d);

        // ファイル
        var canPlaySpecified = Observables.AllTrue(canPlay, notRunning).ToReadOnlyReactivePropertySlim().AddTo(_d);
        // The parameterless file commands also require a selected document, unlike
        // canPlaySpecified above, which has no selection input because the Specified commands
        // receive their target item as an argument.
        var canPlayFile = Observables.AllTrue(canPlay, notRunning, documentSelected).ToReadOnlyReactivePropertySlim().AddTo(_d);
        var canPlayFilesFrom = Observables.AllTrue(canPlay, notRunning, documentSelected).ToReadOnlyReactivePropertySlim().AddTo(_d);
        // Checked files are gated on the collection's AnySelected stream rather than on the
        // selected document.
        var canPlayCheckedFiles = Observables.AllTrue(canPlay, notRunning, anySelected).ToReadOnlyReactivePropertySlim().AddTo(_d);
        // The parameterized procedures share canPlaySpecified, so they are enabled whenever
        // playback is allowed and not running, whatever is selected.
        PlaySpecifiedFile = new ParameterizedModelProcedure<FileListItem>(canPlaySpecified, PlaySpecifiedFileCore).AddTo(_d);
        PlayFilesFromSpecifiedFile = new ParameterizedModelProcedure<FileListItem>(canPlaySpecified, PlayFilesFromSpecifiedFileCore).AddTo(_d);
        PlayFile = new ModelProcedure(canPlayFile, PlayFileCore).AddTo(_d);
        PlayFilesFrom = new ModelProcedure(canPlayFilesFrom, PlayFilesFromCore).AddTo(_d);
        PlayCheckedFiles = new ModelProcedure(canPlayCheckedFiles, PlayCheckedFilesCore).AddTo(_d);

        // 項目
        var hasTextChapters = chapterSelector.TextChapters.ObserveProperty(x => x.Count, true)
            .Select(x => x > 0).ToReadOnlyReactivePropertySlim().AddTo(_d);
        // Playing chapters needs both a non-empty chapter list and a selected chapter;
        // hasTextChapters above re-evaluates Count on each change, starting from the current
        // count.
        var textChapterSelected = chapterSelector.SelectedTextChapter.Select(x => x is not null).ToReadOnlyReactivePropertySlim().AddTo(_d);
        var checkedTextChapters = chapterSelector.CheckedTextChapters;
        // Count is observed with its initial value included, so a list that already holds checked
        // chapters enables the command at once; a Count of 2 yields true and 0 yields false.
        var hasCheckedTextChapters = checkedTextChapters.ObserveProperty(x => x.Count, true)
            .Select(x => x > 0).ToReadOnlyReactivePropertySlim().AddTo(_d);
        var canPlayChapters = Observables.AllTrue(canPlay, notRunning, hasTextChapters, textChapterSelected).ToReadOnlyReactivePropertySlim().AddTo(_d);
        var canPlayCheckedChapters = Observables.AllTrue(canPlay, notRunning, hasCheckedTextChapters).ToReadOnlyReactivePropertySlim().AddTo(_d);
        // The specified-chapter command is gated only by canPlaySpecified, because its Core method
        // finds the file from the chapter's document instead of the current selection.
        PlayChaptersFromSpecifiedChapter = new ParameterizedModelProcedure<TextChapter>(canPlaySpecified, PlayChaptersFromSpecifiedChapterCore).AddTo(_d);
        PlayChapters = new ModelProcedure(canPlayChapters, PlayChaptersCore).AddTo(_d);
        PlayCheckedChapters = new ModelProcedure(canPlayCheckedChapters, PlayCheckedChaptersCore).AddTo(_d);

        // 表
        var hasTableChapters = tableSelector.TableChapters.ObserveProperty(x => x.Count, true)
            .Select(x => x > 0).ToReadOnlyReactivePropertySlim().AddTo(_d);
        var tableChapterSelected = tableSelector.SelectedTableChapter.Select(x => x is not null).ToReadOnlyReactivePropertySlim().AddTo(_d);
        var checkedTableChapters = tableSelector.CheckedTableChapters;
        var hasCheckedTableChapters = checkedTableChapters.ObserveProperty(x => x.Count, true)
            .Select(x => x > 0).ToReadOnlyReactivePropertySlim().AddTo(_d);
        // The table gates mirror the chapter ones: PlayTables needs a non-empty table list and a
        // selected table, and PlayCheckedTables needs at least one checked table.
        var canPlayTables = Observables.AllTrue(canPlay, notRunning, hasTableChapters, tableChapterSelected).ToReadOnlyReactivePropertySlim().AddTo(_d);
        var canPlayCheckedTables = Observables.AllTrue(canPlay, notRunning, hasCheckedTableChapters).ToReadOnlyReactivePropertySlim().AddTo(_d);
        PlayTablesFromSpecifiedTable = new ParameterizedModelProcedure<TableChapter>(canPlaySpecified, PlayTablesFromSpecifiedTableCore).AddTo(_d);
        PlayTables = new ModelProcedure(canPlayTables, PlayTablesCore).AddTo(_d);
        PlayCheckedTables = new ModelProcedure(canPlayCheckedTables, PlayCheckedTablesCore).AddTo(_d);

        // テキストエディタ
        var hasText = _chapterSelector.Text.Select(x => x != null && x.Length > 0).ToReadOnlyReactivePropertySlim().AddTo(_d);
        // hasText above guards against a null Text, while AfterCaret and SelectedText are read
        // through Length directly; the Core methods repeat the same Length tests before playing.
        var hasAfterCaret = _chapterSelector.AfterCaret.Select(x => x.Length > 0).ToReadOnlyReactivePropertySlim().AddTo(_d);
        var hasSelectedText = _chapterSelector.SelectedText.Select(x => x.Length > 0).ToReadOnlyReactivePropertySlim().AddTo(_d);
        var canPlayEditingText = Observables.AllTrue(canPlay, notRunning, hasText).ToReadOnlyReactivePropertySlim().AddTo(_d);
        var canPlayAfterCaret = Observables.AllTrue(canPlay, notRunning, hasAfterCaret).ToReadOnlyReactivePropertySlim().AddTo(_d);
        var canPlaySelected = Observables.AllTrue(canPlay, notRunning, hasSelectedText).ToReadOnlyReactivePropertySlim().AddTo(_d);
        // The loop and non-loop selection commands are built from the same three inputs, so they
        // are enabled together.
        var canPlaySelectedLoop = Observables.AllTrue(canPlay, notRunning, hasSelectedText).ToReadOnlyReactivePropertySlim().AddTo(_d);
        PlayEditingText = new ModelProcedure(canPlayEditingText, PlayEditingTextCore).AddTo(_d);
        PlayAfterCaret = new ModelProcedure(canPlayAfterCaret, PlayAfterCaretCore).AddTo(_d);
        PlaySelected = new ModelProcedure(canPlaySelected, PlaySelectedCore).AddTo(_d);
        PlaySelectedLoop = new ModelProcedure(canPlaySelectedLoop, PlaySelectedLoopCore).AddTo(_d);

        // 表エディタ
        var isValidCell = _tableSelector.SelectedTableChapter
            .CombineLatest(_tableSelector.CurrentPosition, (table, pos) => table?.Table.IsValid(pos) ?? false)
            .ToReadOnlyReactivePropertySlim().AddTo(_d);
        // isValidCell above is false when no table is selected or the current position lies
        // outside the table; this flag is true if any selected position is valid, so [(9,9),(0,0)]
        // gives true when IsValid accepts only (0,0).
        var hasValidSelectedCell = _tableSelector.SelectedTableChapter
            .CombineLatest(_tableSelector.SelectedPositions, (table, list) =>
                list is not null && list.Any(x => table?.Table.IsValid(x) ?? false))
            .ToReadOnlyReactivePropertySlim().AddTo(_d);
        // Playing the whole edited table needs only a selected table; the cell commands add the
        // cell validity flags.
        var canPlayEditingTable = Observables.AllTrue(canPlay, notRunning, tableChapterSelected).ToReadOnlyReactivePropertySlim().AddTo(_d);
        var canPlayCell = Observables.AllTrue(canPlay, notRunning, tableChapterSelected, isValidCell).ToReadOnlyReactivePropertySlim().AddTo(_d);
        var canPlayFromCell = Observables.AllTrue(canPlay, notRunning, tableChapterSelected, isValidCell).ToReadOnlyReactivePropertySlim().AddTo(_d);
        var canPlaySelectedCell = Observables.AllTrue(canPlay, notRunning, tableChapterSelected, hasValidSelectedCell).ToReadOnlyReactivePropertySlim().AddTo(_d);
        PlayEditingTable = new ModelProcedure(canPlayEditingTable, PlayEditingTableCore).AddTo(_d);
        PlayCell = new ModelProcedure(canPlayCell, PlayCellCore).AddTo(_d);
        PlayFromCell = new ModelProcedure(canPlayFromCell, PlayFromCellCore).AddTo(_d);
        PlaySelectedCell = new ModelProcedure(canPlaySelectedCell, PlaySelectedCellCore).AddTo(_d);

        // 履歴
        TempProcedures = GetTempProcedures(saveService.SaveModel);
        // Only procedures whose Available is true stay in History, and each element's Available is
        // observed, so an entry leaves or rejoins the list when that flag changes.
        var availableProcedures = TempProcedures.ToDynamicFilteredObservableCollection(x => x.Available,
                procedure => procedure.ObserveProperty(x => x.Available, true))
            .AddTo(_d);
        // History exposes only the StateModelProcedure of each available entry, which is what the
        // UI and PlayLatestHistoryCore execute.
        History = availableProcedures.ToConverted(x => x.ModelProcedure, true).AddTo(_d);

        // 自動
        var canPlayAuto = Observables.AllTrue(canPlay, notRunning, documentSelected, chapterSelected).ToReadOnlyReactivePropertySlim().AddTo(_d);
        // PlayAuto requires a selected chapter as well as a document; its Core method chooses text
        // or table playback from the chapter's runtime type.
        PlayAuto = new ModelProcedure(canPlayAuto, PlayAutoCore).AddTo(_d);

        // 最新の履歴
        const string noHistory = "再生履歴が存在しません。";
        // The first entry is read again on every change to SaveModel. FirstOrDefault yields null
        // when it is empty, and the initial value uses FirstOrDefault for the same reason.
        var latest = saveService.SaveModel.CollectionChangedAsObservable()
            .Select(_ => saveService.SaveModel.FirstOrDefault())
            .ToReadOnlyReactivePropertySlim(saveService.SaveModel.FirstOrDefault())
            .AddTo(_d);
        // The initial value comes from Any(), so the flag agrees with latest before the first
        // collection change arrives.
        var hasLatest = latest.Select(x => x is not null)
            .ToReadOnlyReactivePropertySlim(saveService.SaveModel.Any())
            .AddTo(_d);
        var canPlayLatest = Observables.AllTrue(canPlay, notRunning, hasLatest).ToReadOnlyReactivePropertySlim().AddTo(_d);
        // The description follows latest and falls back to the no-history message when there is no
        // entry; the initial value is computed the same way from latest.Value.
        var latestDescription = latest.Select(x => x?.ToDescription() ?? noHistory)
            .ToReadOnlyReactivePropertySlim(latest.Value?.ToDescription() ?? noHistory)
            .AddTo(_d);
        // The current description is passed both as the starting state and as the stream that
        // updates it, so the shown text tracks the first saved position.
        PlayLatestHistory = new StateModelProcedure<string>(canPlayLatest, PlayLatestHistoryCore, latestDescription.Value, latestDescription).AddTo(_d);

        // Each history list holds only the available entries of the listed types;
        // TableEditorPlayCell is not among them, which matches PlayCellCore saving nothing.
        FileListHistory = GetSpecifiedTypeProcedures(TempProcedures, PlaybackType.FileListSingle, PlaybackType.FileListFrom, PlaybackType.FileListChecked);
        ChapterSelectorHistory = GetSpecifiedTypeProcedures(TempProcedures, PlaybackType.ChapterSelectorPlay, PlaybackType.ChapterSelectorChecked);
        TableSelectorHistory = GetSpecifiedTypeProcedures(TempProcedures, PlaybackType.TableSelectorPlay, PlaybackType.TableSelectorChecked);
        TextEditorHistory = GetSpecifiedTypeProcedures(TempProcedures, PlaybackType.TextEditorPlay, PlaybackType.TextEditorAfterCaret, PlaybackType.TextEditorSelected, PlaybackType.TextEditorSelectedLoop);
        TableEditorHistory = GetSpecifiedTypeProcedures(TempProcedures, PlaybackType.TableEditorPlay, PlaybackType.TableEditorPlayFromCell, PlaybackType.TableEditorPlaySelectedCell);
    }

    public ModelProcedure PlayAuto { get; }

    /// <summary>
    /// Runs the first available history entry, while its state string describes the first saved
    /// position.
    /// </summary>
    public StateModelProcedure<string> PlayLatestHistory { get; }

    /// <summary>
    /// Plays the selected chapter from where the editor points: a text chapter from the caret, and
    /// a table chapter from the current cell when that cell is valid. Both branches record the
    /// playback as PlaybackType.Auto.
    /// </summary>
    private async Task PlayAutoCore()
    {
        // The gate reflects the state at its last emission; reading the current value here stops a
        // play that became disallowed since then.
        if (!_authentication.CanPlay.Value)
        {
            return;
        }

        // A running lock process blocks playback here even when the procedure is executed
        // directly.
        if (_lockService.IsRunning.Value)
        {
            return;
        }

        // Unlike the gate, which tests the document and the chapter, this also needs a selected
        // file; with none selected, nothing plays.
        var fileListItem = _fileListSelector.Selected.Value;
        if (fileListItem is not null && _documentContext.SelectedDocument.Value is not null)
        {
            var chapter = _documentContext.SelectedChapter.Value;
            if (chapter is not null)
            {
                // A chapter of any other type matches neither case and nothing plays.
                switch (chapter)
                {
                    case TextChapter textChapter :
                    {
                        var afterCaret = _chapterSelector.AfterCaret.Value;
                        // An empty after-caret range gives a null offset instead of its Offset;
                        // Length 0 yields null, while Length 40 at Offset 120 yields 120.
                        int? offset = afterCaret.Length > 0 ? afterCaret.Offset : null;
                        
                        // The scope stays open across the await, so it covers the whole playback
                        // and the save that follows it.
                        using (_playbackService.Start())
                        {
                            // The after-caret range goes into the parameter even when it is empty;
                            // only the point's offset depends on its length.
                            var parameter = new PlayParameter(PlaybackType.Auto, fileListItem, textChapter, afterCaret, _settingManager);
                            var point = new PlayPoint(fileListItem, textChapter, offset, null);
                            // The token is read inside the Start scope, the same order every Core
                            // method keeps.
                            var result = await _lowLevelPlay.Play(parameter, point, _playbackService.CancellationToken.Value);
                            // Only results that ask for it are stored as the last play position,
                            // and stored positions are what the history lists are built from.
                            if (result.SaveOnFinish)
                            {
                                _saveService.SaveLastPlay(result, parameter);
                            }
                        }

                        break;
                    }
                    case TableChapter tableChapter:
                    {
                        var pos = _tableSelector.CurrentPosition.Value;
                        // Validity is checked against the table context's selected table, not
                        // against tableChapter from the switch; a missing table or an invalid
                        // position yields a null cell.
                        var isValidCell = _tableSelector.SelectedTableChapter.Value?.Table.IsValid(pos) ?? false;
                        var cell = isValidCell ? (Position2D?)pos : null;
                        
                        using (_playbackService.Start())
                        {
                            var parameter = new PlayParameter(PlaybackType.Auto, fileListItem, tableChapter, _settingManager);
                            // A table point carries no text offset; the cell, if there is one, is
                            // the fourth argument.
                            var point = new PlayPoint(fileListItem, chapter, null, cell);
                            var result = await _lowLevelPlay.Play(parameter, point, _playbackService.CancellationToken.Value);
                            if (result.SaveOnFinish)
                            {
                                _saveService.SaveLastPlay(result, parameter);
                            }
                        }
                        break;
                    }
                }
            }
        }
        
    }

    /// <summary>
    /// Executes the first entry of History, which is the first saved position whose TempProcedure
    /// is Available. Because History skips unavailable entries, the entry that runs can differ from
    /// the one whose description PlayLatestHistory shows.
    /// </summary>
    private Task PlayLatestHistoryCore()
    {
        if (!_authentication.CanPlay.Value)
        {
            return Task.CompletedTask;
        }

        if (_lockService.IsRunning.Value)
        {
            return Task.CompletedTask;
        }

        var ex = History.FirstOrDefault();
        // The null-conditional call does nothing when History is empty.
        ex?.Execute();
        
        return Task.CompletedTask;
    }

    public ParameterizedModelProcedure<TextChapter> PlayChaptersFromSpecifiedChapter { get; }

    public ModelProcedure PlayChapters { get; }

    public ModelProcedure PlayCheckedChapters { get; }

    /// <summary>
    /// The target file is the first list item whose loaded data equals the chapter's document, and
    /// items with no loaded data never match. Without a match nothing plays.
    /// </summary>
    private async Task PlayChaptersFromSpecifiedChapterCore(TextChapter chapter)
    {
        if (!_authentication.CanPlay.Value)
        {
            return;
        }

        if (_lockService.IsRunning.Value)
        {
            return;
        }

        var selectedFile = _fileListItemCollection.FirstOrDefault(x => x.Data.Value?.Equals(chapter.Document) ?? false);
        if (selectedFile is null)
        {
            return;
        }
        using var _ = _playbackService.Start();

        // The parameter carries only the file, while the point names the chapter to start from.
        var parameter = new PlayParameter(PlaybackType.ChapterSelectorPlay, selectedFile, _settingManager);
        var point = new PlayPoint(selectedFile, chapter);
        var result = await _lowLevelPlay.Play(parameter, point, _playbackService.CancellationToken.Value);
        if (result.SaveOnFinish)
        {
            _saveService.SaveLastPlay(result, parameter);
        }
    }

    /// <summary>
    /// Plays chapters of the selected file, starting at the chapter selected in the chapter
    /// context.
    /// </summary>
    private async Task PlayChaptersCore()
    {
        if (!_authentication.CanPlay.Value)
        {
            return;
        }

        if (_lockService.IsRunning.Value)
        {
            return;
        }

        var selectedFile = _fileListSelector.Selected.Value;

        if (selectedFile is null || _documentContext.SelectedDocument.Value is null)
        {
            return;
        }

        var chapter = _chapterSelector.SelectedTextChapter.Value;
        if (chapter is null)
        {
            return;
        }

        var textChapters = _chapterSelector.TextChapters;
        // Rechecked here even though the gate tests the same count, because the list may have
        // changed since the gate last emitted.
        if (textChapters is null or {Count: 0})
        {
            return;
        }

        using var _ = _playbackService.Start();

        // Here the chapter also goes into the parameter, unlike in the specified-chapter variant.
        var parameter = new PlayParameter(PlaybackType.ChapterSelectorPlay, selectedFile, chapter, _settingManager);
        var point = new PlayPoint(selectedFile, chapter);
        var result = await _lowLevelPlay.Play(parameter, point, _playbackService.CancellationToken.Value);
        if (result.SaveOnFinish)
        {
            _saveService.SaveLastPlay(result, parameter);
        }
    }

    /// <summary>
    /// Plays the checked chapters of the selected file, starting at the first one in the
    /// collection's order.
    /// </summary>
    private async Task PlayCheckedChaptersCore()
    {
        if (!_authentication.CanPlay.Value)
        {
            return;
        }

        if (_lockService.IsRunning.Value)
        {
            return;
        }

        var selectedFile = _fileListSelector.Selected.Value;

        if (selectedFile is null || _documentContext.SelectedDocument.Value is null)
        {
            return;
        }

        // The full chapter list must be non-empty too, although only the checked chapters are
        // played.
        var textChapters = _chapterSelector.TextChapters;
        if (textChapters is null or {Count: 0})
        {
            return;
        }


        var checkedChapters = _chapterSelector.CheckedTextChapters;
        if (checkedChapters is null or {Count: 0})
        {
            return;
        }

        // 使用中はCollectionが編集されない前提でToArray
        var selectedChapters = checkedChapters.ToArray();

        using var _ = _playbackService.Start();

        var parameter = new PlayParameter(PlaybackType.ChapterSelectorChecked, selectedFile, selectedChapters, _settingManager);
        // Index 0 exists because the Count check above returns early on an empty collection.
        var point = new PlayPoint(selectedFile, selectedChapters[0]);
        var result = await _lowLevelPlay.Play(parameter, point, _playbackService.CancellationToken.Value);
        if (result.SaveOnFinish)
        {
            _saveService.SaveLastPlay(result, parameter);
        }
    }
}

public sealed partial class CompositePlaybackService
{
    public ParameterizedModelProcedure<FileListItem> PlaySpecifiedFile { get; }

    public ParameterizedModelProcedure<FileListItem> PlayFilesFromSpecifiedFile { get; }

    public ModelProcedure PlayFile { get; }

    public ModelProcedure PlayFilesFrom { get; }

    public ModelProcedure PlayCheckedFiles { get; }

    /// <summary>
    /// Plays the given item alone; the caller supplies the item, so no selection is consulted.
    /// </summary>
    private async Task PlaySpecifiedFileCore(FileListItem fileListItem)
    {
        if (!_authentication.CanPlay.Value)
        {
            return;
        }
        
        if (_lockService.IsRunning.Value)
        {
            return;
        }

        using var _ = _playbackService.Start();

        var parameter = new PlayParameter(PlaybackType.FileListSingle, fileListItem, _settingManager);
        var point = new PlayPoint(fileListItem);
        var result = await _lowLevelPlay.Play(parameter, point, _playbackService.CancellationToken.Value);
        if (result.SaveOnFinish)
        {
            _saveService.SaveLastPlay(result, parameter);
        }
    }

    /// <summary>
    /// Starts a from-file playback at the given item; the parameter holds only the type and
    /// options, and the item reaches LowLevelPlay through the point.
    /// </summary>
    private async Task PlayFilesFromSpecifiedFileCore(FileListItem fileListItem)
    {
        if (!_authentication.CanPlay.Value)
        {
            return;
        }

        if (_lockService.IsRunning.Value)
        {
            return;
        }

        using var _ = _playbackService.Start();

        var parameter = new PlayParameter(PlaybackType.FileListFrom, _settingManager);
        var point = new PlayPoint(fileListItem);
        var result = await _lowLevelPlay.Play(parameter, point, _playbackService.CancellationToken.Value);
        if (result.SaveOnFinish)
        {
            _saveService.SaveLastPlay(result, parameter);
        }
    }

    /// <summary>
    /// Single-file playback like PlaySpecifiedFileCore, but for the file selected in the list, and
    /// it requires a selected document too.
    /// </summary>
    private async Task PlayFileCore()
    {
        if (!_authentication.CanPlay.Value)
        {
            return;
        }

        if (_lockService.IsRunning.Value)
        {
            return;
        }

        var selectedFile = _fileListSelector.Selected.Value;

        if (selectedFile is null || _documentContext.SelectedDocument.Value is null)
        {
            return;
        }

        using var _ = _playbackService.Start();

        var parameter = new PlayParameter(PlaybackType.FileListSingle, selectedFile, _settingManager);
        var point = new PlayPoint(selectedFile);
        var result = await _lowLevelPlay.Play(parameter, point, _playbackService.CancellationToken.Value);
        if (result.SaveOnFinish)
        {
            _saveService.SaveLastPlay(result, parameter);
        }
    }

    /// <summary>
    /// From-file playback starting at the selected file; as in the specified variant, the file is
    /// passed only through the point.
    /// </summary>
    private async Task PlayFilesFromCore()
    {
        if (!_authentication.CanPlay.Value)
        {
            return;
        }

        if (_lockService.IsRunning.Value)
        {
            return;
        }

        var selectedFile = _fileListSelector.Selected.Value;

        if (selectedFile is null || _documentContext.SelectedDocument.Value is null)
        {
            return;
        }

        using var _ = _playbackService.Start();

        var parameter = new PlayParameter(PlaybackType.FileListFrom, _settingManager);
        var point = new PlayPoint(selectedFile);
        var result = await _lowLevelPlay.Play(parameter, point, _playbackService.CancellationToken.Value);
        if (result.SaveOnFinish)
        {
            _saveService.SaveLastPlay(result, parameter);
        }
    }

    /// <summary>
    /// Plays every checked item of the file list, starting at the first one.
    /// </summary>
    private async Task PlayCheckedFilesCore()
    {
        if (!_authentication.CanPlay.Value)
        {
            return;
        }

        if (_lockService.IsRunning.Value)
        {
            return;
        }

        // 使用中はCollectionが編集されない前提でToArray
        var selectedFiles = _fileListItemCollection.SelectedItems().ToArray();
        // This check must come before selectedFiles[0] below, and an empty selection plays
        // nothing.
        if (selectedFiles.Length == 0)
        {
            return;
        }

        using var _ = _playbackService.Start();

        var parameter = new PlayParameter(PlaybackType.FileListChecked, selectedFiles, _settingManager);
        var point = new PlayPoint(selectedFiles[0]);
        var result = await _lowLevelPlay.Play(parameter, point, _playbackService.CancellationToken.Value);
        if (result.SaveOnFinish)
        {
            _saveService.SaveLastPlay(result, parameter);
        }
    }
}

public sealed partial class CompositePlaybackService
{
    /// <summary>
    /// Holds one wrapper per saved position, built by GetTempProcedures; the public history lists
    /// are filtered views of it.
    /// </summary>
    internal IReadonlyObservableList<TempProcedure> TempProcedures { get; }

    public IReadonlyObservableList<StateModelProcedure<string>> History { get; }

    public IReadonlyObservableList<StateModelProcedure<string>> FileListHistory { get; }

    public IReadonlyObservableList<StateModelProcedure<string>> ChapterSelectorHistory { get; }

    public IReadonlyObservableList<StateModelProcedure<string>> TextEditorHistory { get; }

    public IReadonlyObservableList<StateModelProcedure<string>> TableSelectorHistory { get; }

    public IReadonlyObservableList<StateModelProcedure<string>> TableEditorHistory { get; }

    /// <summary>
    /// Converts each saved position into a TempProcedure holding its procedure and a property over
    /// the file list collection; both the converted list and that property are added to _d.
    /// </summary>
    private IReadonlyObservableList<TempProcedure> GetTempProcedures(ObservableCollection<LastPlayPosition> source)
    {
        var items = _fileListItemCollection.ToReadOnlyReactivePropertySlim().AddTo(_d);
        return source.ToConverted(position =>
        {
            var procedure = ConvertToProcedure(position);
            var temp = new TempProcedure(position, procedure, items);
            return temp;
        }, true).AddTo(_d);
    }

    private IReadonlyObservableList<StateModelProcedure<string>> GetSpecifiedTypeProcedures(IReadonlyObservableList<TempProcedure> temp, params PlaybackType[] type)
    {
        // An entry appears only while Available is true and its PlaybackType is one of those in
        // type; when the types are FileListSingle and FileListFrom, an available FileListChecked
        // entry is left out.
        return temp.ToDynamicFilteredObservableCollection(procedure => procedure.Available
                                                                       && type.Contains(procedure.PlaybackType),
            element => element.ObserveProperty(x => x.Available, true))
            .AddTo(_d)
            .ToConverted(procedure => procedure.ModelProcedure, false).AddTo(_d);
    }

    /// <summary>
    /// A position that fails Validate becomes a procedure that is never enabled: its gate is a
    /// constant false, its action does nothing and its text reports the load failure.
    /// </summary>
    private StateModelProcedure<string> ConvertToProcedure(LastPlayPosition playPosition)
    {
        if (!playPosition.Validate())
        {
            var description = "履歴が正常に読み込めませんでした。";
            return new StateModelProcedure<string>(Observable.Return(false), () => { }, description);
        }

        {
            // A valid position gets a live gate from CanPlayHistory and replays itself through
            // PlayHistoryCore.
            return new StateModelProcedure<string>(CanPlayHistory(playPosition), 
                () => PlayHistoryCore(playPosition),
                playPosition.ToDescription());
        }
    }

    /// <summary>
    /// 現在の状況に応じて履歴が使用可能か否かを決定する
    /// </summary>
    private IObservable<bool> CanPlayHistory(LastPlayPosition lp)
    {
        // s1 and s2 repeat the authentication and running conditions that every other command
        // uses.
        var s1 = _authentication.CanPlay;
        // StartWith puts the current value first, so this input has a value as soon as the
        // combined stream is subscribed.
        var s2 = _lockService.IsRunning.Select(x => !x)
            .StartWith(!_lockService.IsRunning.Value);

        // This is true while some file list item's DocumentOrigin equals the saved LastFile,
        // re-evaluated on every collection change; removing that file disables the entry.
        var s3 = _fileListItemCollection.CollectionChangedAsObservable()
            .Select(_ => _fileListItemCollection.Any(x => x.DocumentOrigin.Equals(lp.LastFile)))
            .StartWith(_fileListItemCollection.Any(x => x.DocumentOrigin.Equals(lp.LastFile)));
        // Validation of the position runs once, when the gate is built, and stays constant after
        // that.
        var s4 = Observable.Return(lp.Validate());

        var result = Observables.AllTrue(s1, s2, s3, s4);
        return result;
    }

    /// <summary>
    /// Replays a saved position: the file must still be in the list with loaded data, and Load
    /// rebuilds the stored parameter and point.
    /// </summary>
    private async Task PlayHistoryCore(LastPlayPosition playPosition)
    {
        if (!_authentication.CanPlay.Value)
        {
            return;
        }

        if (_lockService.IsRunning.Value)
        {
            return;
        }

        if (!playPosition.Validate())
        {
            return;
        }

        var selectedFile = _fileListItemCollection.FirstOrDefault(x => x.DocumentOrigin.Equals(playPosition.LastFile));
        // A matching item whose Data is still null is not played.
        if (selectedFile is null || selectedFile.Data.Value is null)
        {
            return;
        }

        using var _ = _playbackService.Start();

        // Both parts must be non-null; if Load returns either as null, the Start scope opens and
        // closes but nothing plays.
        if (playPosition.Load(_fileListItemCollection) is { parameter: not null, point: not null } data)
        {
            // The stored parameter is copied with Options replaced by the current options monitor,
            // and the rest is kept as saved.
            var parameter = data.parameter
                with
                {
                    Options = _settingManager
                };
            var point = data.point;
            var result = await _lowLevelPlay.Play(parameter, point, _playbackService.CancellationToken.Value);
            if (result.SaveOnFinish)
            {
                // The replay's result is stored like any other play, through the same SaveLastPlay
                // call.
                _saveService.SaveLastPlay(result, parameter);
            }
        }
    }
}

public sealed partial class CompositePlaybackService
{
    public ModelProcedure PlayEditingTable { get; }

    public ModelProcedure PlayCell { get; }

    public ModelProcedure PlayFromCell { get; }

    public ModelProcedure PlaySelectedCell { get; }

    /// <summary>
    /// Plays the table selected in the table context, starting at the table itself rather than at a
    /// cell.
    /// </summary>
    private async Task PlayEditingTableCore()
    {
        if (!_authentication.CanPlay.Value)
        {
            return;
        }

        if (_lockService.IsRunning.Value)
        {
            return;
        }

        var selectedFile = _fileListSelector.Selected.Value;
        if (selectedFile is null || _documentContext.SelectedDocument.Value is null)
        {
            return;
        }

        var selectedTable = _tableSelector.SelectedTableChapter.Value;
        if (selectedTable is null)
        {
            return;
        }

        using var _ = _playbackService.Start();

        var parameter = new PlayParameter(PlaybackType.TableEditorPlay, selectedFile, selectedTable, _settingManager);
        var point = new PlayPoint(selectedFile, selectedTable);
        var result = await _lowLevelPlay.Play(parameter, point, _playbackService.CancellationToken.Value);
        if (result.SaveOnFinish)
        {
            _saveService.SaveLastPlay(result, parameter);
        }
    }

    /// <summary>
    /// Reads only the current cell; the position goes into the parameter as well as into the point.
    /// </summary>
    private async Task PlayCellCore()
    {
        if (!_authentication.CanPlay.Value)
        {
            return;
        }

        if (_lockService.IsRunning.Value)
        {
            return;
        }

        var selectedFile = _fileListSelector.Selected.Value;
        if (selectedFile is null || _documentContext.SelectedDocument.Value is null)
        {
            return;
        }

        var selectedTable = _tableSelector.SelectedTableChapter.Value;
        if (selectedTable is null)
        {
            return;
        }

        var pos = _tableSelector.CurrentPosition.Value;
        // Stops when the position lies outside the table, the same test the gate makes through
        // isValidCell.
        if (!selectedTable.Table.IsValid(pos))
        {
            return;
        }

        using var _ = _playbackService.Start();
        var parameter = new PlayParameter(PlaybackType.TableEditorPlayCell, selectedFile, selectedTable, pos, _settingManager);
        var point = new PlayPoint(selectedFile, selectedTable, null, pos);
        var result = await _lowLevelPlay.Play(parameter, point, _playbackService.CancellationToken.Value);
        // 読み上げだけなので、履歴登録はしない
    }

    /// <summary>
    /// Works like PlayCellCore, but the parameter has no cell, so the position reaches LowLevelPlay
    /// only as the start point; unlike PlayCellCore, this method records history.
    /// </summary>
    private async Task PlayFromCellCore()
    {
        if (!_authentication.CanPlay.Value)
        {
            return;
        }

        if (_lockService.IsRunning.Value)
        {
            return;
        }

        var selectedFile = _fileListSelector.Selected.Value;
        if (selectedFile is null || _documentContext.SelectedDocument.Value is null)
        {
            return;
        }

        var selectedTable = _tableSelector.SelectedTableChapter.Value;
        if (selectedTable is null)
        {
            return;
        }

        var pos = _tableSelector.CurrentPosition.Value;
        if (!selectedTable.Table.IsValid(pos))
        {
            return;
        }

        using var _ = _playbackService.Start();
        var parameter = new PlayParameter(PlaybackType.TableEditorPlayFromCell, selectedFile, selectedTable, _settingManager);
        var point = new PlayPoint(selectedFile, selectedTable, null, pos);
        var result = await _lowLevelPlay.Play(parameter, point, _playbackService.CancellationToken.Value);
        if (result.SaveOnFinish)
        {
            _saveService.SaveLastPlay(result, parameter);
        }
    }

    /// <summary>
    /// Plays the selected cells of the selected table.
    /// </summary>
    private async Task PlaySelectedCellCore()
    {
        if (!_authentication.CanPlay.Value)
        {
            return;
        }

        if (_lockService.IsRunning.Value)
        {
            return;
        }

        var selectedFile = _fileListSelector.Selected.Value;
        if (selectedFile is null || _documentContext.SelectedDocument.Value is null)
        {
            return;
        }

        var selectedTable = _tableSelector.SelectedTableChapter.Value;
        if (selectedTable is null)
        {
            return;
        }

        var cells = _tableSelector.SelectedPositions.Value;
        // At least one selected position must be valid; [(9,9),(0,0)] passes when only (0,0) is
        // valid.
        if (cells is null or { Count: 0 } || !cells.Any(x => selectedTable.Table.IsValid(x)))
        {
            return;
        }

        using var _ = _playbackService.Start();

        var parameter = new PlayParameter(PlaybackType.TableEditorPlaySelectedCell, selectedFile, selectedTable, cells, _settingManager);
        // The start point is the first selected position whether or not that one passed IsValid,
        // and all positions go into the parameter.
        var point = new PlayPoint(selectedFile, selectedTable, null, cells[0]);
        var result = await _lowLevelPlay.Play(parameter, point, _playbackService.CancellationToken.Value);
        if (result.SaveOnFinish)
        {
            _saveService.SaveLastPlay(result, parameter);
        }
    }
}

public sealed partial class CompositePlaybackService
{
    public ParameterizedModelProcedure<TableChapter> PlayTablesFromSpecifiedTable { get; }

    public ModelProcedure PlayTables { get; }

    public ModelProcedure PlayCheckedTables { get; }

    /// <summary>
    /// Finds the file the same way PlayChaptersFromSpecifiedChapterCore does, by comparing each
    /// item's loaded data with the table's document.
    /// </summary>
    private async Task PlayTablesFromSpecifiedTableCore(TableChapter chapter)
    {
        if (!_authentication.CanPlay.Value)
        {
            return;
        }

        if (_lockService.IsRunning.Value)
        {
            return;
        }

        var selectedFile = _fileListItemCollection.FirstOrDefault(x => x.Data.Value?.Equals(chapter.Document) ?? false);
        if (selectedFile is null)
        {
            return;
        }
        using var _ = _playbackService.Start();

        var parameter = new PlayParameter(PlaybackType.TableSelectorPlay, selectedFile, _settingManager);
        var point = new PlayPoint(selectedFile, chapter);
        var result = await _lowLevelPlay.Play(parameter, point, _playbackService.CancellationToken.Value);
        if (result.SaveOnFinish)
        {
            _saveService.SaveLastPlay(result, parameter);
        }
    }

    /// <summary>
    /// Plays tables of the selected file, starting at the table selected in the table context.
    /// </summary>
    private async Task PlayTablesCore()
    {
        if (!_authentication.CanPlay.Value)
        {
            return;
        }

        if (_lockService.IsRunning.Value)
        {
            return;
        }

        var selectedFile = _fileListSelector.Selected.Value;

        // The document is read through the table context's IDocumentContext view, not through
        // _documentContext as in the text commands.
        if (selectedFile is null || ((IDocumentContext)_tableSelector).SelectedDocument.Value is null)
        {
            return;
        }

        var table = _tableSelector.SelectedTableChapter.Value;
        if (table is null)
        {
            return;
        }

        var tableChapters = _tableSelector.TableChapters;
        if (tableChapters is null or {Count: 0})
        {
            return;
        }

        using var _ = _playbackService.Start();

        var parameter = new PlayParameter(PlaybackType.TableSelectorPlay, selectedFile, table, _settingManager);
        var point = new PlayPoint(selectedFile, table);
        var result = await _lowLevelPlay.Play(parameter, point, _playbackService.CancellationToken.Value);
        if (result.SaveOnFinish)
        {
            _saveService.SaveLastPlay(result, parameter);
        }
    }

    /// <summary>
    /// Plays the checked tables of the selected file, starting at the first checked table.
    /// </summary>
    private async Task PlayCheckedTablesCore()
    {
        if (!_authentication.CanPlay.Value)
        {
            return;
        }

        if (_lockService.IsRunning.Value)
        {
            return;
        }

        var selectedFile = _fileListSelector.Selected.Value;

        if (selectedFile is null)
        {
            return;
        }

        var document = ((IDocumentContext)_tableSelector).SelectedDocument.Value;
        if (document is null)
        {
            return;
        }

        var checkedChapters = _tableSelector.CheckedTableChapters;
        if (checkedChapters is null or {Count: 0})
        {
            return;
        }

        // The document must also have chapters, so an empty document stops here even when tables
        // are checked.
        var chapters = document.Chapters;
        if (chapters is null or {Count: 0})
        {
            return;
        }

        // 使用中はCollectionが編集されない前提でToArray
        var selectedChapters = checkedChapters.ToArray();

        using var _ = _playbackService.Start();

        var parameter = new PlayParameter(PlaybackType.TableSelectorChecked, selectedFile, selectedChapters, _settingManager);
        // Index 0 exists because checkedChapters had a non-zero Count above.
        var point = new PlayPoint(selectedFile, selectedChapters[0]);
        var result = await _lowLevelPlay.Play(parameter, point, _playbackService.CancellationToken.Value);
        if (result.SaveOnFinish)
        {
            _saveService.SaveLastPlay(result, parameter);
        }
    }
}

public sealed partial class CompositePlaybackService
{
    public ModelProcedure PlayEditingText { get; }

    public ModelProcedure PlayAfterCaret { get; }

    public ModelProcedure PlaySelected { get; }

    public ModelProcedure PlaySelectedLoop { get; }


    /// <summary>
    /// Plays the selected chapter as a whole; the editor text is only tested for being non-empty
    /// and is not passed on.
    /// </summary>
    private async Task PlayEditingTextCore()
    {
        if (!_authentication.CanPlay.Value)
        {
            return;
        }

        if (_lockService.IsRunning.Value)
        {
            return;
        }

        var selectedFile = _fileListSelector.Selected.Value;

        if (selectedFile is null || _documentContext.SelectedDocument.Value is null)
        {
            return;
        }

        var chapter = _chapterSelector.SelectedTextChapter.Value;
        if (chapter is null)
        {
            return;
        }

        var text = _chapterSelector.Text.Value;
        if (text is null or {Length: 0})
        {
            return;
        }

        using var _ = _playbackService.Start();

        var parameter = new PlayParameter(PlaybackType.TextEditorPlay, selectedFile, chapter, _settingManager);
        var point = new PlayPoint(selectedFile, chapter);
        var result = await _lowLevelPlay.Play(parameter, point, _playbackService.CancellationToken.Value);
        if (result.SaveOnFinish)
        {
            _saveService.SaveLastPlay(result, parameter);
        }
    }

    /// <summary>
    /// Plays from the caret: the after-caret range goes into the parameter, and its Offset becomes
    /// the start point.
    /// </summary>
    private async Task PlayAfterCaretCore()
    {
        if (!_authentication.CanPlay.Value)
        {
            return;
        }

        if (_lockService.IsRunning.Value)
        {
            return;
        }

        var selectedFile = _fileListSelector.Selected.Value;

        if (selectedFile is null || _documentContext.SelectedDocument.Value is null)
        {
            return;
        }

        var chapter = _chapterSelector.SelectedTextChapter.Value;
        if (chapter is null)
        {
            return;
        }

        var afterCaret = _chapterSelector.AfterCaret.Value;
        // This is the same condition as hasAfterCaret in the gate, read again when the procedure
        // runs.
        if (afterCaret.Length == 0)
        {
            return;
        }

        using var _ = _playbackService.Start();

        var parameter = new PlayParameter(PlaybackType.TextEditorAfterCaret, selectedFile, chapter, afterCaret, _settingManager);
        var point = new PlayPoint(selectedFile, chapter, afterCaret.Offset);
        var result = await _lowLevelPlay.Play(parameter, point, _playbackService.CancellationToken.Value);
        if (result.SaveOnFinish)
        {
            _saveService.SaveLastPlay(result, parameter);
        }
    }

    /// <summary>
    /// Plays the selected text, starting at the selection's Offset.
    /// </summary>
    private async Task PlaySelectedCore()
    {
        if (!_authentication.CanPlay.Value)
        {
            return;
        }

        if (_lockService.IsRunning.Value)
        {
            return;
        }

        var selectedFile = _fileListSelector.Selected.Value;

        if (selectedFile is null || _documentContext.SelectedDocument.Value is null)
        {
            return;
        }

        var chapter = _chapterSelector.SelectedTextChapter.Value;
        if (chapter is null)
        {
            return;
        }

        var selectedText = _chapterSelector.SelectedText.Value;
        if (selectedText.Length == 0)
        {
            return;
        }

        using var _ = _playbackService.Start();

        var parameter = new PlayParameter(PlaybackType.TextEditorSelected, selectedFile, chapter, selectedText, _settingManager);
        var point = new PlayPoint(selectedFile, chapter, selectedText.Offset);
        var result = await _lowLevelPlay.Play(parameter, point, _playbackService.CancellationToken.Value);
        if (result.SaveOnFinish)
        {
            _saveService.SaveLastPlay(result, parameter);
        }
    }

    /// <summary>
    /// Takes the same inputs as PlaySelectedCore; only the playback type TextEditorSelectedLoop
    /// differs, and that type goes to LowLevelPlay and to SaveLastPlay with the parameter.
    /// </summary>
    private async Task PlaySelectedLoopCore()
    {
        if (!_authentication.CanPlay.Value)
        {
            return;
        }

        if (_lockService.IsRunning.Value)
        {
            return;
        }

        var selectedFile = _fileListSelector.Selected.Value;

        if (selectedFile is null || _documentContext.SelectedDocument.Value is null)
        {
            return;
        }

        var chapter = _chapterSelector.SelectedTextChapter.Value;
        if (chapter is null)
        {
            return;
        }

        var selectedText = _chapterSelector.SelectedText.Value;
        if (selectedText.Length == 0)
        {
            return;
        }

        using var _ = _playbackService.Start();

        var parameter = new PlayParameter(PlaybackType.TextEditorSelectedLoop, selectedFile, chapter, selectedText, _settingManager);
        var point = new PlayPoint(selectedFile, chapter, selectedText.Offset);
        var result = await _lowLevelPlay.Play(parameter, point, _playbackService.CancellationToken.Value);
        if (result.SaveOnFinish)
        {
            _saveService.SaveLastPlay(result, parameter);
        }
    }
}
