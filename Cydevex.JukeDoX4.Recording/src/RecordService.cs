/*
 * Turns the current file, document, chapter, text and table selections into recording sources and
 * passes each one to the recording dialog service. The constructor builds one observable condition
 * for each recording action. Each condition joins the recording permission, an idle lock-process
 * check and a selection or content check. Each condition gates the ModelProcedure that wraps the
 * matching Core method. The Core methods re-read the same values at call time, pick a source class
 * from the runtime type of the selected document and call Show once on success. Every reactive
 * property and procedure is added to one CompositeDisposable, which Dispose releases.
 */
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Documents.Editor;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Modularity;
using Cydevex.Extensions.Processing;
using Cydevex.Extensions.Reactive;
using Cydevex.Extensions.Text;
using Cydevex.JukeDoX.FileList;
using Cydevex.JukeDoX.Recording;
using Cydevex.JukeDoX4.Recording.Dialog;
using Cydevex.SourceGenerators.Disposable;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;

namespace Cydevex.JukeDoX4.Recording;

/// <summary>
/// 録音サービスです。
/// </summary>
[Disposable("_d")]
public sealed class RecordService
    : IRecordService
    , IDisposable
{
    /// <summary>
    /// Read two ways: CanRecord is combined as an observable in the constructor and read as a
    /// snapshot Value at the top of every Core method.
    /// </summary>
    private readonly IRecordingFunctionLock _authentication;
    /// <summary>
    /// While IsRunning is true, no condition built here is true and every Core method returns
    /// before opening a dialog.
    /// </summary>
    private readonly ILockProcessService _lockProcessService;
    /// <summary>
    /// Selected supplies the FileListItem for every source except the one built by
    /// RecordSpecifiedFileCore, which is given its item as a parameter.
    /// </summary>
    private readonly FileListSelector _fileSelector;
    /// <summary>
    /// The runtime type of SelectedDocument chooses which recording source class is built, and
    /// which Core methods do anything at all.
    /// </summary>
    private readonly IDocumentContext _documentSelector;
    /// <summary>
    /// Source of the selected text chapter, the checked chapters, the full text, the text after the
    /// caret and the selected text.
    /// </summary>
    private readonly ITextDocumentContext _chapterSelector;
    /// <summary>
    /// Source of the selected table chapter, the checked table chapters, the current cell position
    /// and the list of selected positions.
    /// </summary>
    private readonly ITableDocumentContext _tableSelector;
    /// <summary>
    /// The only output of this class: every successful Core path ends in a single Show call on this
    /// service.
    /// </summary>
    private readonly IRecordingDialogService _dialogService;
    /// <summary>
    /// Guards Dispose(bool) so that a second call, or the finalizer after Dispose, does nothing.
    /// </summary>
    [IgnoreDataMember]
    private bool disposedValue;
    /// <summary>
    /// Owns every reactive property and procedure created in the constructor, so disposing it ends
    /// all the subscriptions to the injected contexts.
    /// </summary>
    [IgnoreDataMember]
    private readonly CompositeDisposable _d = new();

    /// <summary>
    /// The order matters here: every condition must exist before the procedure that takes it, and
    /// every subscription is added to _d as soon as it is created.
    /// </summary>
    public RecordService(
        IRecordingFunctionLock authentication,
        ILockProcessService lockProcessService,
        FileListSelector fileSelector,
        IDocumentContext dataSelector,
        ITextDocumentContext textDocumentContext,
        ITableDocumentContext tableSelector,
        IRecordingDialogService dialogService
        )
    {
        this._authentication = authentication;
        this._lockProcessService = lockProcessService;
        this._fileSelector = fileSelector;
        this._documentSelector = dataSelector;
        this._chapterSelector = textDocumentContext;
        this._tableSelector = tableSelector;
        this._dialogService = dialogService;

        // Used as given, without a wrapper of its own; every combined condition below includes it.
        var canRecord = authentication.CanRecord;

        // Inverts the lock state. For example, IsRunning true gives false, so nothing can be
        // recorded while the lock process runs.
        var canAddJob = this._lockProcessService.IsRunning.Select(x => !x).ToReadOnlyReactivePropertySlim().AddTo(this._d);

        // Has only the two global flags and no selection check, because RecordFile receives its
        // FileListItem as the command parameter.
        var canRecordFile = new[] { canRecord, canAddJob }.CombineLatestValuesAreAllTrue().ToReadOnlyReactivePropertySlim().AddTo(this._d);

        var hasSelectedDocument = dataSelector.SelectedDocument.Select(x => x != null).ToReadOnlyReactivePropertySlim().AddTo(this._d);

        // Switch drops the subscription to the previous chapter's content stream whenever the
        // selection changes. A null chapter maps to a single empty string, so the flag goes false
        // instead of keeping the old chapter's value.
        var hasChapterContent = textDocumentContext.SelectedTextChapter.Select(SelectChapterContent).Switch().Select(x => x.IsNotNullOrEmpty()).ToReadOnlyReactivePropertySlim().AddTo(this._d);

        var checkedTextChapters = _chapterSelector.CheckedTextChapters;

        // isPushCurrentValueAtFirst: true emits the current Count at once, so chapters that are
        // already checked enable the action without waiting for a change. For example, a Count of
        // 0 gives false and a Count of 3 gives true.
        var hasCheckedTextChapters = checkedTextChapters.ObserveProperty(x => x.Count, isPushCurrentValueAtFirst: true).Select(x => x > 0).ToReadOnlyReactivePropertySlim().AddTo(this._d);

        // Null text and empty text both count as no text.
        var hasText = _chapterSelector.Text.Select(x => x is not null && x.Length > 0).ToReadOnlyReactivePropertySlim().AddTo(this._d);
        var hasTextAfterCaret = _chapterSelector.AfterCaret.Select(x => x.Length > 0).ToReadOnlyReactivePropertySlim().AddTo(this._d);
        var hasSelectedText = _chapterSelector.SelectedText.Select(x => x.Length > 0).ToReadOnlyReactivePropertySlim().AddTo(this._d);

        _ = tableSelector.TableChapters.ObserveProperty(x => x.Count, isPushCurrentValueAtFirst: true).Select(x => x > 0).ToReadOnlyReactivePropertySlim().AddTo(this._d);
        // True for any selected table chapter, whatever its size or content.
        var hasSelectedTableChapter = tableSelector.SelectedTableChapter.Select(x => x is not null).ToReadOnlyReactivePropertySlim().AddTo(this._d);

        var checkedTables = tableSelector.CheckedTableChapters;

        // Same pattern as the checked text chapters: the current count is pushed first, then the
        // flag turns true while at least one table chapter is checked.
        var hasCheckedTableChapters = checkedTables.ObserveProperty(x => x.Count, isPushCurrentValueAtFirst: true).Select(x => x > 0).ToReadOnlyReactivePropertySlim().AddTo(this._d);

        // CombineLatest emits only after both the chapter stream and the position stream have
        // produced a value. A null chapter gives false. Otherwise the result is whatever the
        // table's IsValid returns for the current position.
        var isCurrentCellValid = _tableSelector.SelectedTableChapter.CombineLatest(_tableSelector.CurrentPosition, (table, pos) => table?.Table.IsValid(pos) ?? false).ToReadOnlyReactivePropertySlim().AddTo(this._d);
        // True when at least one selected position is valid in the selected chapter's table. For
        // example, with two positions where only one lies in the table, the result is true.
        var hasValidSelectedCell = _tableSelector.SelectedTableChapter.CombineLatest(_tableSelector.SelectedPositions, (table, list) =>
        {
            // A null position list means no selection, so the cell actions stay disabled.
            if (list is null)
            {
                return false;
            }

            // With a null table chapter, each element yields false, so Any returns false even for
            // a non-empty list.
            return list.Any(x => table?.Table.IsValid(x) ?? false);
        }).ToReadOnlyReactivePropertySlim().AddTo(this._d);

        // CombineLatestValuesAreAllTrue is true only while the latest value of every input is
        // true. For example, permission granted, lock idle but no chapter checked gives false.
        var canRecordCheckedTextChapters = new[] { canRecord, canAddJob, hasCheckedTextChapters }.CombineLatestValuesAreAllTrue().ToReadOnlyReactivePropertySlim().AddTo(this._d);
        // Checks only that a document is selected. RecordFileCore also needs a selected file-list
        // item and returns without a dialog when there is none.
        var canRecordSelectedFile = new[] { canRecord, canAddJob, hasSelectedDocument }.CombineLatestValuesAreAllTrue().ToReadOnlyReactivePropertySlim().AddTo(this._d);

        // Enabled by the selected chapter having non-empty content. RecordTextChapterCore
        // additionally requires an outline document.
        var canRecordTextChapter = new[] { canRecord, canAddJob, hasChapterContent }.CombineLatestValuesAreAllTrue().ToReadOnlyReactivePropertySlim().AddTo(this._d);
        // The flags built from text, caret text and selected text do not check the document type,
        // although the matching Core methods act only for outline and plain-text documents.
        var canRecordEditingText = new[] { canRecord, canAddJob, hasText }.CombineLatestValuesAreAllTrue().ToReadOnlyReactivePropertySlim().AddTo(this._d);
        var canRecordTextAfterCaret = new[] { canRecord, canAddJob, hasTextAfterCaret }.CombineLatestValuesAreAllTrue().ToReadOnlyReactivePropertySlim().AddTo(this._d);
        var canRecordSelectedText = new[] { canRecord, canAddJob, hasSelectedText }.CombineLatestValuesAreAllTrue().ToReadOnlyReactivePropertySlim().AddTo(this._d);

        // Enabled for any selected table chapter. The Core method acts only when the document is a
        // multi-table document.
        var canRecordSelectedTableChapter = new[] { canRecord, canAddJob, hasSelectedTableChapter }.CombineLatestValuesAreAllTrue().ToReadOnlyReactivePropertySlim().AddTo(this._d);
        var canRecordCheckedTableChapter = new[] { canRecord, canAddJob, hasCheckedTableChapters }.CombineLatestValuesAreAllTrue().ToReadOnlyReactivePropertySlim().AddTo(this._d);

        // Built from exactly the same three inputs as canRecordSelectedTableChapter, so the two
        // actions are always enabled together.
        var canRecordEditingTable = new[] { canRecord, canAddJob, hasSelectedTableChapter }.CombineLatestValuesAreAllTrue().ToReadOnlyReactivePropertySlim().AddTo(this._d);
        // canRecordCell and canRecordFromCell share the same inputs: both depend on the current
        // cell being valid.
        var canRecordCell = new[] { canRecord, canAddJob, isCurrentCellValid }.CombineLatestValuesAreAllTrue().ToReadOnlyReactivePropertySlim().AddTo(this._d);
        var canRecordFromCell = new[] { canRecord, canAddJob, isCurrentCellValid }.CombineLatestValuesAreAllTrue().ToReadOnlyReactivePropertySlim().AddTo(this._d);
        var canRecordSelectedCell = new[] { canRecord, canAddJob, hasValidSelectedCell }.CombineLatestValuesAreAllTrue().ToReadOnlyReactivePropertySlim().AddTo(this._d);

        // The only procedure that takes a parameter: the FileListItem to record comes from the
        // caller and not from the file-list selection.
        this.RecordFile
        = new ParameterizedModelProcedure<FileListItem>(canRecordFile, this.RecordSpecifiedFileCore)
            .AddTo(this._d);


        // Each procedure below pairs one condition with one Core method and is added to _d so that
        // it is released with the service.
        this.RecordSelectedFile
        = new ModelProcedure(canRecordSelectedFile, this.RecordFileCore)
            .AddTo(this._d);

        this.RecordTextChapter
        = new ModelProcedure(canRecordTextChapter, this.RecordTextChapterCore)
            .AddTo(this._d);

        this.RecordCheckedTextChapters
        = new ModelProcedure(canRecordCheckedTextChapters, this.RecordCheckedTextChaptersCore)
            .AddTo(this._d);

        this.RecordEditingText
        = new ModelProcedure(canRecordEditingText, this.RecordEditingTextCore)
            .AddTo(this._d);

        this.RecordTextAfterCaret
        = new ModelProcedure(canRecordTextAfterCaret, this.RecordTextAfterCaretCore)
            .AddTo(this._d);

        this.RecordSelectedText
        = new ModelProcedure(canRecordSelectedText, this.RecordSelectedTextCore)
            .AddTo(this._d);

        this.RecordSelectedTableChapter
        = new ModelProcedure(canRecordSelectedTableChapter, this.RecordSelectedTableChapterCore)
            .AddTo(this._d);

        this.RecordCheckedTableChapter
        = new ModelProcedure(canRecordCheckedTableChapter, this.RecordCheckedTableChapterCore)
            .AddTo(this._d);

        this.RecordEditingTable
        = new ModelProcedure(canRecordEditingTable, this.RecordEditingTableCore)
            .AddTo(this._d);

        this.RecordCell
        = new ModelProcedure(canRecordCell, this.RecordCellCore)
            .AddTo(this._d);

        this.RecordFromCell
        = new ModelProcedure(canRecordFromCell, this.RecordFromCellCore)
            .AddTo(this._d);

        this.RecordSelectedCell
        = new ModelProcedure(canRecordSelectedCell, this.RecordSelectedCellCore)
            .AddTo(this._d);
    }

    /// <summary>
    /// Gives Switch an inner stream for every chapter value. Observable.Return emits one empty
    /// string, so a null selection still produces a value for the content check.
    /// </summary>
    private static IObservable<string> SelectChapterContent(Documents.DataModel.Chapter.TextChapter? x)
    {
        if (x is null)
        {
            return Observable.Return("");
        }

        return x.ChapterContent;
    }

    /// <inheritdoc/>
    public ParameterizedModelProcedure<FileListItem> RecordFile { get; }

    /// <inheritdoc/>
    public ModelProcedure RecordSelectedFile { get; }

    /// <inheritdoc/>
    public ModelProcedure RecordTextChapter { get; }

    /// <inheritdoc/>
    public ModelProcedure RecordCheckedTextChapters { get; }

    /// <inheritdoc/>
    public ModelProcedure RecordEditingText { get; }

    /// <inheritdoc/>
    public ModelProcedure RecordTextAfterCaret { get; }

    /// <inheritdoc/>
    public ModelProcedure RecordSelectedText { get; }

    /// <inheritdoc/>
    public ModelProcedure RecordSelectedTableChapter { get; }

    /// <inheritdoc/>
    public ModelProcedure RecordCheckedTableChapter { get; }

    /// <inheritdoc/>
    public ModelProcedure RecordEditingTable { get; }

    /// <inheritdoc/>
    public ModelProcedure RecordCell { get; }

    /// <inheritdoc/>
    public ModelProcedure RecordFromCell { get; }

    /// <inheritdoc/>
    public ModelProcedure RecordSelectedCell { get; }

    /// <inheritdoc/>
    public void RecordSpecifiedFileCore(FileListItem fileListItem)
    {
        // Both flags are checked again at call time because this method is public and can be
        // called without going through the gated procedure, or after the state has changed.
        if (!this._authentication.CanRecord.Value)
        {
            return;
        }

        if (this._lockProcessService.IsRunning.Value)
        {
            return;
        }

        // Uses the item's own Data value, not the document selected in the document context, so
        // any listed file can be recorded.
        var data = fileListItem.Data.Value;
        if (data is null)
        {
            return;
        }

        // A null result means the document type is not one GetRecordingSource recognizes, and
        // nothing is shown.
        var recordingSource = this.GetRecordingSource(fileListItem, data);

        if (recordingSource is not null)
        {
            this._dialogService.Show(recordingSource);
        }
    }

    /// <inheritdoc/>
    public void RecordFileCore()
    {
        // Same gate as every other Core method: permission first, then the lock process, then the
        // selections, and any failed check returns with no dialog.
        if (!this._authentication.CanRecord.Value)
        {
            return;
        }

        if (this._lockProcessService.IsRunning.Value)
        {
            return;
        }

        var fileListSelected = this._fileSelector.Selected.Value;
        if (fileListSelected is null)
        {
            return;
        }

        // The file item and the document come from two separate selectors; both must be non-null.
        var data = this._documentSelector.SelectedDocument.Value;
        if (data is null)
        {
            return;
        }

        var recordingSource = this.GetRecordingSource(fileListSelected, data);
        if (recordingSource is not null)
        {
            this._dialogService.Show(recordingSource);
        }
    }

    /// <summary>
    /// Maps a document to a whole-document source by pattern matching. An outline gets all of its
    /// Chapters, and both table kinds use TableRecordingSource with no chapter or cell limits. The
    /// cases are tested in order, and the first type that matches wins.
    /// </summary>
    private IRecordingSource? GetRecordingSource(FileListItem fileListItem, Documents.DataModel.IDocumentData documentData)
    {
        switch (documentData)
        {
            case Documents.DataModel.OutlineDocumentData outline:
                return new Sources.OutlineTextRecordingSource(fileListItem, outline, outline.Chapters);
            case Documents.DataModel.PlainTextDocumentData plainText:
                return new Sources.PlainTextRecordingSource(fileListItem, plainText);
            case Documents.DataModel.MultiTableDocumentData multi:
                return new Sources.TableRecordingSource(fileListItem, multi);
            case Documents.DataModel.SingleTableDocumentData single:
                return new Sources.TableRecordingSource(fileListItem, single);
        }

        // Reached for a document of any other type; both callers treat null as "do nothing".
        return null;
    }

    /// <inheritdoc/>
    public void RecordTextChapterCore()
    {
        if (!this._authentication.CanRecord.Value)
        {
            return;
        }

        if (this._lockProcessService.IsRunning.Value)
        {
            return;
        }

        var fileListSelected = this._fileSelector.Selected.Value;
        if (fileListSelected is null)
        {
            return;
        }

        // Acts only when the selected document is an outline; a plain-text or table document makes
        // this a no-op.
        if (this._documentSelector.SelectedDocument.Value is not Documents.DataModel.OutlineDocumentData outline)
        {
            return;
        }

        var chapter = this._chapterSelector.SelectedTextChapter.Value;
        if (chapter is null)
        {
            return;
        }

        // Wraps the single selected chapter in a one-element array, so the outline source records
        // just that chapter.
        var recordingSource = new Sources.OutlineTextRecordingSource(fileListSelected, outline, new[] { chapter });
        this._dialogService.Show(recordingSource);
    }

    /// <inheritdoc/>
    public void RecordCheckedTextChaptersCore()
    {
        if (!this._authentication.CanRecord.Value)
        {
            return;
        }

        if (this._lockProcessService.IsRunning.Value)
        {
            return;
        }

        var fileListSelected = this._fileSelector.Selected.Value;
        if (fileListSelected is null)
        {
            return;
        }

        if (this._documentSelector.SelectedDocument.Value is not Documents.DataModel.OutlineDocumentData outline)
        {
            return;
        }

        // Requires the chapter list to exist even though only the checked chapters are passed on.
        if (this._chapterSelector.TextChapters is null)
        {
            return;
        }

        var checkedTextChapters = this._chapterSelector.CheckedTextChapters;
        if (checkedTextChapters is null)
        {
            return;
        }

        // An empty checked list returns here, matching hasCheckedTextChapters, which needs a Count
        // above zero.
        if (checkedTextChapters.Count < 1)
        {
            return;
        }

        // The checked collection object itself is passed to the source, not a separate list.
        var recordingSource = new Sources.OutlineTextRecordingSource(fileListSelected, outline, checkedTextChapters);
        this._dialogService.Show(recordingSource);
    }

    /// <inheritdoc/>
    public void RecordEditingTextCore()
    {
        if (!this._authentication.CanRecord.Value)
        {
            return;
        }

        if (this._lockProcessService.IsRunning.Value)
        {
            return;
        }

        var fileListSelected = this._fileSelector.Selected.Value;
        if (fileListSelected is null)
        {
            return;
        }

        // Two document kinds only: an outline records just its selected chapter, and a plain-text
        // document records its whole text. Any other type, including null, falls through without a
        // dialog.
        switch (this._documentSelector.SelectedDocument.Value)
        {
            case Documents.DataModel.OutlineDocumentData outline:
                {
                    var chapter = this._chapterSelector.SelectedTextChapter.Value;
                    if (chapter is null)
                    {
                        return;
                    }

                    var recordingSource = new Sources.OutlineTextRecordingSource(fileListSelected, outline, new[] { chapter });
                    this._dialogService.Show(recordingSource);
                }
                break;
            case Documents.DataModel.PlainTextDocumentData plainText:
                {
                    var recordingSource = new Sources.PlainTextRecordingSource(fileListSelected, plainText);
                    this._dialogService.Show(recordingSource);
                }
                break;
        }

    }

    /// <inheritdoc/>
    public void RecordTextAfterCaretCore()
    {
        if (!this._authentication.CanRecord.Value)
        {
            return;
        }

        if (this._lockProcessService.IsRunning.Value)
        {
            return;
        }

        var fileListSelected = this._fileSelector.Selected.Value;
        if (fileListSelected is null)
        {
            return;
        }

        // The chapter is required before the type switch, so a plain-text document with no
        // selected text chapter also records nothing.
        var chapter = this._chapterSelector.SelectedTextChapter.Value;
        if (chapter is null)
        {
            return;
        }

        switch (this._documentSelector.SelectedDocument.Value)
        {
            case Documents.DataModel.OutlineDocumentData data:
                {
                    // The outline path uses the range source, which gets the chapter together with
                    // the text after the caret.
                    var textAfterCaret = this._chapterSelector.AfterCaret.Value;
                    var recordingSource = new Sources.OutlineTextRangeRecordingSource(fileListSelected, data, chapter, textAfterCaret);
                    this._dialogService.Show(recordingSource);
                }
                break;
            case Documents.DataModel.PlainTextDocumentData plainText:
                {
                    var textAfterCaret = this._chapterSelector.AfterCaret.Value;
                    // The plain-text path passes the after-caret text through the three-argument
                    // PlainTextRecordingSource constructor instead of recording the whole
                    // document.
                    var recordingSource = new Sources.PlainTextRecordingSource(fileListSelected, plainText, textAfterCaret);
                    this._dialogService.Show(recordingSource);
                }
                break;
        }
    }

    /// <inheritdoc/>
    public void RecordSelectedTextCore()
    {
        if (!this._authentication.CanRecord.Value)
        {
            return;
        }

        if (this._lockProcessService.IsRunning.Value)
        {
            return;
        }

        var fileListSelected = this._fileSelector.Selected.Value;
        if (fileListSelected is null)
        {
            return;
        }

        var chapter = this._chapterSelector.SelectedTextChapter.Value;
        if (chapter is null)
        {
            return;
        }

        switch (this._documentSelector.SelectedDocument.Value)
        {
            case Documents.DataModel.OutlineDocumentData data:
                {
                    // The local named textAfterCaret holds SelectedText here; the structure
                    // otherwise matches RecordTextAfterCaretCore.
                    var textAfterCaret = this._chapterSelector.SelectedText.Value;
                    var recordingSource = new Sources.OutlineTextRangeRecordingSource(fileListSelected, data, chapter, textAfterCaret);
                    this._dialogService.Show(recordingSource);
                }
                break;
            case Documents.DataModel.PlainTextDocumentData plainText:
                {
                    var textAfterCaret = this._chapterSelector.SelectedText.Value;
                    var recordingSource = new Sources.PlainTextRecordingSource(fileListSelected, plainText, textAfterCaret);
                    this._dialogService.Show(recordingSource);
                }
                break;
        }
    }

    /// <inheritdoc/>
    public void RecordSelectedTableChapterCore()
    {
        if (!this._authentication.CanRecord.Value)
        {
            return;
        }

        if (this._lockProcessService.IsRunning.Value)
        {
            return;
        }

        var fileListSelected = this._fileSelector.Selected.Value;
        if (fileListSelected is null)
        {
            return;
        }

        // Only a multi-table document is accepted. A single-table document makes this method a
        // no-op, even though canRecordSelectedTableChapter can be true.
        if (this._documentSelector.SelectedDocument.Value is not Documents.DataModel.MultiTableDocumentData multiTable)
        {
            return;
        }

        var tableChapter = this._tableSelector.SelectedTableChapter.Value;
        if (tableChapter is null)
        {
            return;
        }

        var recordingSource = new Sources.TableRecordingSource(fileListSelected, multiTable, tableChapter);
        this._dialogService.Show(recordingSource);
    }

    /// <inheritdoc/>
    public void RecordCheckedTableChapterCore()
    {
        if (!this._authentication.CanRecord.Value)
        {
            return;
        }

        if (this._lockProcessService.IsRunning.Value)
        {
            return;
        }

        var fileListSelected = this._fileSelector.Selected.Value;
        if (fileListSelected is null)
        {
            return;
        }

        if (this._documentSelector.SelectedDocument.Value is not Documents.DataModel.MultiTableDocumentData multiTable)
        {
            return;
        }

        // The checked table chapters go to the three-argument TableRecordingSource constructor as
        // a collection, after a null check and a check that the count is at least 1.
        var checkedTables = this._tableSelector.CheckedTableChapters;
        if (checkedTables is null)
        {
            return;
        }

        if (checkedTables.Count < 1)
        {
            return;
        }

        var recordingSource = new Sources.TableRecordingSource(fileListSelected, multiTable, checkedTables);
        this._dialogService.Show(recordingSource);
    }

    /// <inheritdoc/>
    public void RecordEditingTableCore()
    {
        if (!this._authentication.CanRecord.Value)
        {
            return;
        }

        if (this._lockProcessService.IsRunning.Value)
        {
            return;
        }

        var fileListSelected = this._fileSelector.Selected.Value;
        if (fileListSelected is null)
        {
            return;
        }

        // Unlike RecordSelectedTableChapterCore, this method accepts both multi-table and
        // single-table documents.
        var selected = this._documentSelector.SelectedDocument.Value;
        if (selected is null)
        {
            return;
        }

        var tableChapter = this._tableSelector.SelectedTableChapter.Value;
        if (tableChapter is null)
        {
            return;
        }

        switch (selected)
        {
            case Documents.DataModel.MultiTableDocumentData multiTable:
                {
                    // Table.All() supplies every position of the chapter's table, turned into a
                    // read-only list, so the whole table is recorded through the position-list
                    // overload.
                    var recordingSource = new Sources.TableRecordingSource(fileListSelected, multiTable, tableChapter, tableChapter.Table.All().ToReadOnlyList());
                    this._dialogService.Show(recordingSource);
                }
                break;
            case Documents.DataModel.SingleTableDocumentData singleTable:
                {
                    var recordingSource = new Sources.TableRecordingSource(fileListSelected, singleTable, tableChapter, tableChapter.Table.All().ToReadOnlyList());
                    this._dialogService.Show(recordingSource);
                }
                break;
        }
    }

    /// <inheritdoc/>
    public void RecordCellCore()
    {
        if (!this._authentication.CanRecord.Value)
        {
            return;
        }

        if (this._lockProcessService.IsRunning.Value)
        {
            return;
        }

        var fileListSelected = this._fileSelector.Selected.Value;
        if (fileListSelected is null)
        {
            return;
        }

        var selected = this._documentSelector.SelectedDocument.Value;
        if (selected is null)
        {
            return;
        }

        var tableChapter = this._tableSelector.SelectedTableChapter.Value;
        if (tableChapter is null)
        {
            return;
        }

        // CurrentPosition is used as is; its validity is tested only by isCurrentCellValid, which
        // gates RecordCell.
        var position = this._tableSelector.CurrentPosition.Value;

        switch (selected)
        {
            case Documents.DataModel.MultiTableDocumentData multiTable:
                {
                    // A one-element array of the current position limits the recording to that
                    // single cell.
                    var recordingSource = new Sources.TableRecordingSource(fileListSelected, multiTable, tableChapter, new[] { position });
                    this._dialogService.Show(recordingSource);
                }
                break;
            case Documents.DataModel.SingleTableDocumentData singleTable:
                {
                    var recordingSource = new Sources.TableRecordingSource(fileListSelected, singleTable, tableChapter, new[] { position });
                    this._dialogService.Show(recordingSource);
                }
                break;
        }
    }

    /// <inheritdoc/>
    public void RecordFromCellCore()
    {
        if (!this._authentication.CanRecord.Value)
        {
            return;
        }

        if (this._lockProcessService.IsRunning.Value)
        {
            return;
        }

        var fileListSelected = this._fileSelector.Selected.Value;
        if (fileListSelected is null)
        {
            return;
        }

        var selected = this._documentSelector.SelectedDocument.Value;
        if (selected is null)
        {
            return;
        }

        var tableChapter = this._tableSelector.SelectedTableChapter.Value;
        if (tableChapter is null)
        {
            return;
        }

        var position = this._tableSelector.CurrentPosition.Value;

        switch (selected)
        {
            case Documents.DataModel.MultiTableDocumentData multiTable:
                {
                    // Passes the bare position instead of an array, which selects a different
                    // TableRecordingSource overload from RecordCellCore's.
                    var recordingSource = new Sources.TableRecordingSource(fileListSelected, multiTable, tableChapter, position);
                    this._dialogService.Show(recordingSource);
                }
                break;
            case Documents.DataModel.SingleTableDocumentData singleTable:
                {
                    var recordingSource = new Sources.TableRecordingSource(fileListSelected, singleTable, tableChapter, position);
                    this._dialogService.Show(recordingSource);
                }
                break;
        }
    }

    /// <inheritdoc/>
    public void RecordSelectedCellCore()
    {
        if (!this._authentication.CanRecord.Value)
        {
            return;
        }

        if (this._lockProcessService.IsRunning.Value)
        {
            return;
        }

        var fileListSelected = this._fileSelector.Selected.Value;
        if (fileListSelected is null)
        {
            return;
        }

        var selected = this._documentSelector.SelectedDocument.Value;
        if (selected is null)
        {
            return;
        }

        var tableChapter = this._tableSelector.SelectedTableChapter.Value;
        if (tableChapter is null)
        {
            return;
        }

        // A null list returns here. A non-null list is passed whole, and the any-valid test lives
        // only in hasValidSelectedCell.
        var positions = this._tableSelector.SelectedPositions.Value;
        if (positions is null)
        {
            return;
        }

        switch (selected)
        {
            case Documents.DataModel.MultiTableDocumentData multiTable:
                {
                    var recordingSource = new Sources.TableRecordingSource(fileListSelected, multiTable, tableChapter, positions);
                    this._dialogService.Show(recordingSource);
                }
                break;
            case Documents.DataModel.SingleTableDocumentData singleTable:
                {
                    var recordingSource = new Sources.TableRecordingSource(fileListSelected, singleTable, tableChapter, positions);
                    this._dialogService.Show(recordingSource);
                }
                break;
        }
    }

    #region IDisposable

    /// <inheritdoc/>
    public void Dispose()
    {
        // マネージド状態を破棄します (マネージド オブジェクト)。
        this.Dispose(disposing: true);
        // Dispose has already run the cleanup, so the finalizer call is skipped.
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Disposes the.
    /// </summary>
    /// <param name="disposing">dispose managed resources.</param>
    private void Dispose(bool disposing)
    {
        // Makes repeated calls harmless: after the first call, every later call returns here.
        if (this.disposedValue)
        {
            return;
        }

        // Only the explicit Dispose path releases _d. The finalizer passes false, so it only sets
        // the flag.
        if (disposing)
        {
            this._d.Dispose();
        }

        // Set on both paths, so a finalizer that runs after an explicit Dispose does nothing.
        this.disposedValue = true;
    }

    /// <inheritdoc/>
    ~RecordService()
    {
        // このコードを変更しないでください。クリーンアップ コードを 'Dispose(bool disposing)' に記述します。
        this.Dispose(disposing: false);
    }
    #endregion IDisposable
}
