using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Collections.Bidimensional;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.Collections.Table;
using Cydevex.Extensions.WPF.Menus;
using Cydevex.JukeDoX4.Edit.DataGrid.Highlight;
using Cydevex.JukeDoX4.Edit.DataGrid.Selector;
using Cydevex.JukeDoX4.Edit.DataGrid.Setting;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.JukeDoX4.Edit.DataGrid.Editor;

/// <summary>
/// テーブル編集のビューモデル
/// </summary>
[Disposable("_d")]
public sealed partial class DataGridEditViewModel : BindableBase
{
    private readonly HighlightingDefinitionProvider _highlightingDefinitionProvider;
    public DataGridEditViewModel(
        DataGridEditSettingOwner settingManager,
        TableSelector tableSelector,
        HighlightingDefinitionProvider highlightingDefinitionProvider,
        DataGridHighlight dataGridHighlight,
        DataGridPosition dataGridPosition
    )
    {
        SettingOwner = settingManager;
        TableSelector = tableSelector;
        _highlightingDefinitionProvider = highlightingDefinitionProvider;
        Highlight = dataGridHighlight;
        Position = dataGridPosition;

        // The cell editor works on the table selector's own document, caret and selection, so its
        // edits go into the editing cell.
        TextDocument = tableSelector.TextDocument;
        Caret = tableSelector.Caret;
        Selection = tableSelector.Selection;

        Table = tableSelector.SelectedTableChapter
            .Select(x => x?.Table)
            .ToReadOnlyReactivePropertySlim()
            .AddTo(_d);
        // The grid reads each row by column name, so the rows are wrapped. The wrapper of the
        // previous table stops following its rows when the next table comes.
        Rows = tableSelector.Rows
            .Select(x => x?.ToConverted(row => new TableRowViewModel(row), false))
            .ToReadOnlyReactivePropertySlim()
            .AddTo(_d);
        Rows.Pairwise().Subscribe(x => x.OldItem?.Dispose()).AddTo(_d);

        var tableSelected = tableSelector.SelectedTableChapter.Select(x => x is not null);
        Save = tableSelector.CanSave
            .ToReactiveCommand(true)
            .WithSubscribe(tableSelector.Save)
            .AddTo(_d);
        AddRow = tableSelected
            .ToReactiveCommand()
            .WithSubscribe(tableSelector.AddRow)
            .AddTo(_d);
        AddColumn = tableSelected
            .ToReactiveCommand()
            .WithSubscribe(tableSelector.AddColumn)
            .AddTo(_d);
        CurrentCell = new ReactivePropertySlim<DataGridCellInfo>().AddTo(_d);
        CurrentCell.Subscribe(OnCurrentCellChanged).AddTo(_d);
        SelectedCellsChanged = new ReactiveCommand<IList<DataGridCellInfo>>()
            .WithSubscribe(OnSelectedCellsChanged)
            .AddTo(_d);

        // The menu captures Save, AddRow and AddColumn, so it is built after them, once.
        CellProperty = new CellPropertyViewModel(settingManager, CreateCellContextMenu().ToArray()).AddTo(_d);
    }

    public DataGridEditSettingOwner SettingOwner { get; }

    public TableSelector TableSelector { get; }

    public DataGridHighlight Highlight { get; }

    public DataGridPosition Position { get; }

    public CellPropertyViewModel CellProperty { get; }

    public TextDocument TextDocument { get; }

    public ReactivePropertySlim<Caret?> Caret { get; }

    public ReactivePropertySlim<Selection?> Selection { get; }

    public IReadOnlyReactiveProperty<IHighlightingDefinition> HighlightingDefinition => _highlightingDefinitionProvider.HighlightingDefinition;

    public ReadOnlyReactivePropertySlim<ObservableTable?> Table { get; }

    public ReadOnlyReactivePropertySlim<ConvertedReadonlyObservableList<ObservableRow, TableRowViewModel>?> Rows { get; }

    public ReactiveCommand Save { get; }

    public ReactiveCommand AddRow { get; }

    public ReactiveCommand AddColumn { get; }

    public ReactiveCommand<IList<DataGridCellInfo>> SelectedCellsChanged { get; }

    /// <summary>
    /// The grid's current cell. It becomes both the current and the editing position, so the cell
    /// editor shows the text of the cell the grid is on.
    /// </summary>
    public ReactivePropertySlim<DataGridCellInfo> CurrentCell { get; }

    private IEnumerable<MenuItemSource> CreateCellContextMenu()
    {
        yield return new MenuItemSource("切り取り(_X)", ApplicationCommands.Cut);
        yield return new MenuItemSource("コピー(_C)", ApplicationCommands.Copy);
        yield return new MenuItemSource("貼り付け(_V)", ApplicationCommands.Paste);
        yield return new MenuItemSource("削除", ApplicationCommands.Delete);
        yield return new MenuItemSource("保存", Save);
        yield return new MenuItemSource("行を追加", AddRow);
        yield return new MenuItemSource("列を追加", AddColumn);
    }

    private void OnCurrentCellChanged(DataGridCellInfo cell)
    {
        var position = ToPosition(cell);
        TableSelector.CurrentPosition.Value = position;
        TableSelector.EditingPosition.Value = position;
    }

    private void OnSelectedCellsChanged(IList<DataGridCellInfo> cells)
    {
        TableSelector.SelectedPositions.Value = cells
            .Select(ToPosition)
            .Where(x => x != Position2D.Invalid)
            .ToArray();
    }

    /// <summary>
    /// The row is found in the selected table and the column by its display index, which is the
    /// table's column order while the grid's columns cannot be reordered.
    /// </summary>
    private static Position2D ToPosition(DataGridCellInfo cell)
    {
        if (cell.Item is TableRowViewModel row && cell.Column is { } column)
        {
            return new Position2D(row.Row.Table.Rows.IndexOf(row.Row), column.DisplayIndex);
        }

        return Position2D.Invalid;
    }
}
