/*
 * Exposes the table chapters of the selected document as reactive state for a data-grid editor,
 * and keeps one text-editor document in two-way sync with the cell being edited. Document
 * selection flows in through OnDataChanged to SelectedTableChapter, which drives Rows, CurrentCell
 * and EditingCell. A change of EditingCell reloads TextDocument and starts watching that cell's
 * text, while edits in TextDocument are written back into the cell. A shared Updating flag stops
 * each direction from echoing the other, and cell and text writes are marshalled onto the WPF
 * dispatcher thread. Saving goes through the file list's current item, gated by CanSave and the
 * IsSaving busy notifier.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.Options;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Reactive.Bindings.Notifiers;
using Cydevex.Documents;
using Cydevex.Extensions.Collections;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Options;
using Cydevex.Extensions.Reactive;
using Cydevex.JukeDoX.FileList;
using Cydevex.Documents.Editor;
using Cydevex.Extensions.Collections.Bidimensional;
using Cydevex.Extensions.Collections.Table;
using Cydevex.Extensions.WPF.TextEditor.Behaviors;
using Cydevex.JukeDoX4.Edit.DataGrid.Highlight;
using Cydevex.JukeDoX4.Edit.DataGrid.Setting;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Documents.DataModel;
using ICSharpCode.AvalonEdit.Document;
using Microsoft.Extensions.Primitives;
using ICSharpCode.AvalonEdit.Editing;
using System.Reactive.Linq;
using System.Windows.Threading;
using System.Linq.Expressions;
using System;

namespace Cydevex.JukeDoX4.Edit.DataGrid.Selector;

[Disposable("_d")]
public sealed partial class TableSelector : ITableDocumentContext
{
    private readonly FileListSelector _fileListSelector;
    private readonly DocumentSelector _documentSelector;
    private readonly DocumentEditor _documentEditor;
    private readonly DataGridHighlight _dataGridHighlight;
    private readonly DataGridPosition _dataGridPosition;
    private readonly IOptionsMonitor<DataGridEditSetting> _settingOwner;

    /// <summary>
    /// Properties are built in dependency order, since later ones combine earlier ones. The three
    /// subscriptions at the end are wired last, after every property their handlers touch exists.
    /// </summary>
    public TableSelector(
        FileListSelector fileListSelector,
        DocumentSelector documentSelector,
        DocumentEditor documentEditor,
        DataGridHighlight dataGridHighlight,
        DataGridPosition dataGridPosition,
        IOptionsMonitor<DataGridEditSetting> settingOwner
    )
    {
        _fileListSelector = fileListSelector;
        _documentSelector = documentSelector;
        _documentEditor = documentEditor;
        _dataGridHighlight = dataGridHighlight;
        _dataGridPosition = dataGridPosition;
        _settingOwner = settingOwner;
        // Each selected document is mapped to its chapter collection, seeded with the current
        // document; SelectChapters gives null for anything that is not a multi-table document.
        TableChapters = SelectedDocument
            .Select(SelectChapters)
            .ToObservableCollection(SelectChapters(SelectedDocument.Value))
            .AddTo(_d);
        // Live filter over TableChapters that keeps chapters whose Selected value is true; the
        // Selected property is passed as well so that flipping a checkbox can change membership.
        CheckedTableChapters = TableChapters.ToDynamicFilteredObservableCollection(e => e.Selected.Value, chapter => chapter.Selected).AddTo(_d);
        // Two-way binding to the shared SelectedChapter: reading casts to TableChapter, so
        // non-table chapters read as null, and writing passes the table chapter straight back,
        // changing the document selector's chapter.
        SelectedTableChapter = SelectedChapter
            .ToReactivePropertySlimAsSynchronized(x => x.Value, c => c as TableChapter, tc => tc, ReactivePropertyMode.Default)
            .AddTo(_d);
        Rows = SelectedTableChapter.Select(x => x?.Table.Rows).ToReadOnlyReactivePropertySlim().AddTo(_d);
        SelectedPositions = new ReactivePropertySlim<IReadOnlyList<Position2D>>().AddTo(_d);
        // Positions start as Position2D.Invalid, so no cell is addressed until the grid reports
        // one.
        CurrentPosition = new ReactivePropertySlim<Position2D>(Position2D.Invalid).AddTo(_d);
        EditingPosition = new ReactivePropertySlim<Position2D>(Position2D.Invalid).AddTo(_d);
        // Recomputed whenever either the table or the position changes; with no table chapter the
        // null-conditional yields null.
        CurrentCell = SelectedTableChapter.CombineLatest(CurrentPosition, (table, pos) => table?.Table.GetCell(pos))
            .ToReadOnlyReactivePropertySlim()
            .AddTo(_d);
        EditingCell = SelectedTableChapter.CombineLatest(EditingPosition, (table, pos) => table?.Table.GetCell(pos)).ToReadOnlyReactivePropertySlim().AddTo(_d);
        // One TextDocument is owned here and reused for every edited cell. The observer re-emits
        // the document itself on each TextChanged and, seeded with TextDocument, hands the latest
        // value to new subscribers at once.
        TextDocument = new TextDocument();
        var textDocumentObserver = ToTextDocumentEventPattern(TextDocument)
            .Select(x => x.Sender as TextDocument)
            .ToReadOnlyReactivePropertySlim(TextDocument, ReactivePropertyMode.RaiseLatestValueOnSubscribe)
            .AddTo(_d);
        Text = textDocumentObserver.Select(x => x?.Text ?? "").ToReadOnlyReactivePropertySlim(TextDocument.Text).AddTo(_d);
        Caret = new ReactivePropertySlim<Caret>().AddTo(_d);
        // Switch drops the previous caret's PositionChanged subscription whenever a new caret is
        // assigned. A null caret yields one event with a null sender, so caretObserver becomes
        // null and AfterCaret turns empty.
        var caretObserver = Caret.Select(ToCaretEventPattern)
            .Switch()
            .Select(pattern => pattern.Sender as Caret)
            .ToReadOnlyReactivePropertySlim(mode:ReactivePropertyMode.RaiseLatestValueOnSubscribe)
            .AddTo(_d);
        AfterCaret = caretObserver.CombineLatest(textDocumentObserver, SelectAfterCaret).ToReadOnlyReactivePropertySlim().AddTo(_d);
        Selection = new ReactivePropertySlim<Selection>().AddTo(_d);
        SelectedText = Selection.CombineLatest(textDocumentObserver, ToSelectionStringSegment).ToReadOnlyReactivePropertySlim().AddTo(_d);
        // CanSave is true only while a table chapter is selected and IsSaving reports no save in
        // progress.
        var canSaveCurrent = SelectedTableChapter.Select(x=>x is not null);
        var isOutputValid = IsSaving.Select(x => x == false);
        CanSave = Observables.AllTrue(isOutputValid, canSaveCurrent).ToReadOnlyReactivePropertySlim().AddTo(_d);
        _documentSelector.SelectedDocument.Subscribe(OnDataChanged).AddTo(_d);
        EditingCell.Subscribe(OnCellChanged).AddTo(_d);
        textDocumentObserver.Subscribe(OnTextDocumentTextChanged).AddTo(_d);
    }

    /// <summary>
    /// Reentrancy guard shared by the three sync handlers: while one direction writes, the change
    /// notification it causes in the other direction is ignored.
    /// </summary>
    private bool Updating { get; set; }
    public IReadOnlyReactiveProperty<ObservableCell?> CurrentCell { get; }
    public IReactiveProperty<Position2D> EditingPosition { get; }
    public IReadOnlyReactiveProperty<ObservableCell?> EditingCell { get; }
    public TextSelectionCommunicator Communicator { get; } = new();
    public TextDocument TextDocument { get; }
    /// <summary>
    /// Subscription to the editing cell's TextValue; it is disposed and replaced on each cell
    /// change, so at most one cell is watched.
    /// </summary>
    private IDisposable? CellWatcher { get; set; }

    public ReactivePropertySlim<Caret?> Caret { get; }

    public ReactivePropertySlim<Selection?> Selection { get; }

    public ReadOnlyReactivePropertySlim<bool> CanSave { get; }
    public BusyNotifier IsSaving { get; } = new();

    public IReadOnlyReactiveProperty<IDocumentData?> SelectedDocument => _documentSelector.SelectedDocument;

    public IReactiveProperty<IChapterLike?> SelectedChapter => _documentSelector.SelectedChapter;

    public IObservableList<TableChapter> TableChapters { get; }
    public IReadonlyObservableList<TableChapter> CheckedTableChapters { get; }

    public IReactiveProperty<TableChapter?> SelectedTableChapter { get; }
    public IReadOnlyReactiveProperty<ObservableRowCollection?> Rows { get; }

    public IReactiveProperty<IReadOnlyList<Position2D>> SelectedPositions { get; }

    public IReactiveProperty<Position2D> CurrentPosition { get; }
    public IReadOnlyReactiveProperty<string> Text { get; }
    public IReadOnlyReactiveProperty<StringSegment> AfterCaret { get; }
    public IReadOnlyReactiveProperty<StringSegment> SelectedText { get; }

    /// <summary>
    /// Replacing the text raises TextChanged, which writes the new text into the editing cell
    /// through OnTextDocumentTextChanged.
    /// </summary>
    public void UpdateText(string text)
    {
        TextDocument.Text = text;
    }

    public void UpdateSelectedText(string text)
    {
        // The range comes from SelectedText. With nothing selected that is StringSegment.Empty,
        // offset 0 and length 0, so the text is inserted at the start of the document.
        TextDocument.Replace(SelectedText.Value.Offset, SelectedText.Value.Length, new StringTextSource(text));
    }

    public void SetHighlight(Position2D position)
    {
        _dataGridHighlight.SetHighlight(position);
    }

    public void ResetHighlight()
    {
        _dataGridHighlight.ResetHighlight();
    }

    public void MoveTo(Position2D position2D)
    {
        // Only a request is made; the move itself is carried out by the grid position component.
        _dataGridPosition.RequestMove(position2D);
    }

    public void TrySelect(TableChapter table)
    {
        // Selection goes through the document selector, so SelectedTableChapter follows through
        // its binding to SelectedChapter.
        _documentSelector.SelectChapter(table);
    }

    public void CheckAll()
    {
        // Setting Selected on every chapter also refreshes CheckedTableChapters, which filters on
        // that value.
        foreach (TableChapter chapter in TableChapters)
        {
            chapter.Selected.Value = true;
        }
    }

    public void UncheckAll()
    {
        foreach (TableChapter chapter in TableChapters)
        {
            chapter.Selected.Value = false;
        }
    }

    public void Save()
    {
        // Started without cancellation and not awaited.
        SaveAsync(CancellationToken.None).FireAndForget();
    }

    /// <summary>
    /// Returns without saving when CanSave is false. The item saved is the whole current file-list
    /// entry, not only the chapter. IsSaving stays busy for the duration of the await, which makes
    /// CanSave false and turns away overlapping saves.
    /// </summary>
    public async Task SaveAsync(CancellationToken cancellationToken)
    {
        if (!CanSave.Value)
        {
            return;
        }
            var current = _fileListSelector.Selected.Value;
            if (current is not null)
            {
                using (IsSaving.ProcessStart())
                {
                    await current.SaveAsync(cancellationToken);
                }
            }
    }

    /// <summary>
    /// Both add methods do nothing when no table chapter is selected.
    /// </summary>
    public void AddColumn()
    {
        var current = SelectedTableChapter.Value;
        if (current is not null)
        {
            current.Table.Columns.AddNew();
        }
    }
    public void AddRow()
    {
        var current = SelectedTableChapter.Value;
        if (current is not null)
        {
            current.Table.Rows.AddNew();
        }
    }

    private ObservableCollection<TableChapter>? SelectChapters(IDocumentData? data)
    {
        if (data is MultiTableDocumentData multi)
        {
            return multi.TableChapters;
        }

        return null;
    }

    private IObservable<EventPattern<object?>> ToTextDocumentEventPattern(TextDocument document)
    {
        return Observable.FromEventPattern(h => document.TextChanged += h, h => document.TextChanged -= h);
    }
    private IObservable<EventPattern<object?>> ToCaretEventPattern(Caret? caret)
    {
        // A null caret still emits once, so the Switch downstream moves off the old caret and
        // reports null.
        if (caret is null)
        {
            return Observable.Return(new EventPattern<object?>(null, 0));
        }
        return Observable.FromEventPattern(h => caret.PositionChanged += h, h => caret.PositionChanged -= h);
    }

    /// <summary>
    /// Example: with text "abcdef" and the caret at offset 2, the result has offset 2 and length 4,
    /// "cdef". With the caret at offset 6, TextLength is not greater than the offset, so the result
    /// is Empty.
    /// </summary>
    private StringSegment SelectAfterCaret(Caret? c, TextDocument? d)
    {
        if (c is null)
        {
            return StringSegment.Empty;
        }
        if (d is null)
        {
            return StringSegment.Empty;
        }
        if (d.TextLength > c.Offset)
        {
            return new StringSegment(d.Text, c.Offset, d.Text.Length - c.Offset);
        }

        return StringSegment.Empty;
    }

    /// <summary>
    /// Gives Empty for a null caret selection or document, an empty selection, or a selection with
    /// no surrounding segment. Otherwise the segment starts at the surrounding segment's offset
    /// with the selection's length; for example, a selection from 3 to 7 gives offset 3, length 4.
    /// </summary>
    private StringSegment ToSelectionStringSegment(Selection? s, TextDocument? d)
    {
        if (s is null)
        {
            return StringSegment.Empty;
        }
        if (d is null)
        {
            return StringSegment.Empty;
        }
        if (s is not null)
        {
            if (s.IsEmpty)
            {
                return StringSegment.Empty;
            }
            if (s.SurroundingSegment is null)
            {
                return StringSegment.Empty;
            }
        }
        else
        {
            return StringSegment.Empty;
        }

        return new StringSegment(d.Text, s.SurroundingSegment.Offset, s.Length);
    }
    /// <summary>
    /// Multi-table documents keep the current chapter if it belongs to the new document; otherwise
    /// they take the first chapter, or null if there is none. A single-table document takes its
    /// only chapter and shows no selector view. Null clears the table and position and hides both
    /// views. Any other document type leaves everything unchanged.
    /// </summary>
    private void OnDataChanged(IDocumentData? obj)
    {
        void SetMultiTable(MultiTableDocumentData tableDocumentData)
        {
            try
            {
                var currentTable = SelectedTableChapter.Value;
                if (currentTable is not null && tableDocumentData.TableChapters.Contains(currentTable))
                {
                    return;
                }
                SelectedTableChapter.Value = tableDocumentData.TableChapters.FirstOrDefault();
            }
            finally
            {
                _documentEditor.SelectSelector("TableSelectorView");
                _documentEditor.SelectEditor("DataGridEdit");
            }
        }
        void SelectSingleTable(SingleTableDocumentData csvTableDocumentData)
        {
            try
            {
                SelectedTableChapter.Value = csvTableDocumentData.Chapter;
            }
            finally
            {
                _documentEditor.SelectSelector("");
                _documentEditor.SelectEditor("DataGridEdit");
            }
        }
        void SetNoTable()
        {
            SelectedTableChapter.Value = null;
            CurrentPosition.Value = Position2D.Invalid;
            _documentEditor.SelectSelector("");
            _documentEditor.SelectEditor("");
        }

        if (obj is MultiTableDocumentData multi)
        {
            SetMultiTable(multi);
            return;
        }

        if (obj is SingleTableDocumentData single)
        {
            SelectSingleTable(single);
            return;
        }

        if (obj is null)
        {
            SetNoTable();
            return;
        }
    }

    /// <summary>
    /// Reloads TextDocument for the newly edited cell on the dispatcher thread, invoking
    /// synchronously from other threads. Updating is held so that setting Text is not written back
    /// to any cell.
    /// </summary>
    private void OnCellChanged(ObservableCell? editingCell)
    {
        void UpdateCell(ObservableCell? currentCell)
        {
            if (CellWatcher is not null)
            {
                CellWatcher.Dispose();
                CellWatcher = null;
            }
            if (currentCell is null)
            {
                TextDocument.Text = string.Empty;
                // Clearing the undo stack keeps undo from restoring the previous cell's text into
                // the new one.
                TextDocument.UndoStack.ClearAll();
                return;
            }
            TextDocument.Text = currentCell.TextValue;
            TextDocument.UndoStack.ClearAll();
            Communicator.RequestResetSelection();
            // Updating is still true here, so a value ObserveProperty delivers during this
            // subscription is ignored by OnCellTextUpdated.
            CellWatcher = currentCell.ObserveProperty(x => x.TextValue).Subscribe(OnCellTextUpdated);
        }

        try
        {
            Updating = true;
            if (Thread.CurrentThread == Application.Current.Dispatcher.Thread)
            {
                UpdateCell(editingCell);
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() => UpdateCell(editingCell));
            }
        }
        finally
        {
            Updating = false;
        }
    }

    /// <summary>
    /// Pushes cell text changed elsewhere, such as by a grid edit, into TextDocument. The text is
    /// assigned only when it differs, so an equal value raises no further TextChanged.
    /// </summary>
    private void OnCellTextUpdated(string s)
    {
        if (Updating)
        {
            return;
        }
        try
        {
            Updating = true;
            if (Thread.CurrentThread == Application.Current.Dispatcher.Thread)
            {
                if (!TextDocument.Text.Equals(s, StringComparison.InvariantCulture))
                {
                    TextDocument.Text = s;
                }
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (!TextDocument.Text.Equals(s, StringComparison.InvariantCulture))
                    {
                        TextDocument.Text = s;
                    }
                });
            }
        }
        finally
        {
            Updating = false;
        }
    }

    /// <summary>
    /// Writes editor text back only when a cell is being edited, a table is selected, and that
    /// cell's position in the table is valid. A cell not found in the current table is left alone.
    /// </summary>
    private void OnTextDocumentTextChanged(TextDocument textDocument)
    {
        if (Updating)
        {
            return;
        }
        if (textDocument is null)
        {
            return;
        }

        var cell = EditingCell.Value;
        if (cell is null)
        {
            return;
        }

        var table = SelectedTableChapter.Value;
        if (table is null)
        {
            return;
        }

        var tablePosition = table.Table.GetPosition(cell);
        if (!table.Table.IsValid(tablePosition))
        {
            return;
        }

        try
        {
            Updating = true;
            if (Thread.CurrentThread == Application.Current.Dispatcher.Thread)
            {
                // The comparison skips writes of identical text, so the cell raises no needless
                // TextValue change.
                if (!cell.TextValue.Equals(textDocument.Text, StringComparison.InvariantCulture))
                {
                    cell.TextValue = textDocument.Text;
                }
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (!cell.TextValue.Equals(textDocument.Text, StringComparison.InvariantCulture))
                    {
                        cell.TextValue = textDocument.Text;
                    }
                });
                
            }
        }
        finally
        {
            Updating = false;
        }
    }
}
