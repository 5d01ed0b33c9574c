/*
 * Adds clipboard and delete handling to a WPF DataGrid through an attached Enable property.
 * Setting the property to true registers command bindings for Copy, Cut, Paste and Delete on that
 * grid. Cut is built from the other two commands: it asks both whether they can run, then executes
 * Copy followed by Delete. Paste reads the clipboard, preferring CSV over plain text, and writes
 * values into cells starting at the top-left of the current selection. Delete blanks each selected
 * cell, and every write goes through GetObservableCell, which maps a row item and a column header
 * to an ObservableCell whose TextValue is set.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using CsvHelper;
using CsvHelper.Configuration;

using Cydevex.Extensions.Collections.Table;

namespace Cydevex.JukeDoX4.Edit.DataGrid.Editor;

public static class DataGridEditCommonInputBehavior
{
    /// <summary>
    /// Attached bool that defaults to false. Its change callback is what wires the commands, so it
    /// must be set to true on a DataGrid for anything to happen.
    /// </summary>
    public static readonly DependencyProperty EnableProperty =
        DependencyProperty.RegisterAttached("Enable", typeof(bool), typeof(DataGridEditCommonInputBehavior), new PropertyMetadata(false, PropertyChangedCallback));

    #region Get/Set EnableProperty

    public static void SetEnable(DependencyObject element, bool value)
    {
        element.SetValue(EnableProperty, value);
    }

    public static bool GetEnable(DependencyObject element)
    {
        return (bool)element.GetValue(EnableProperty);
    }

    #endregion

    /// <summary>
    /// Acts only when a DataGrid receives true. When the value becomes false, nothing is done here.
    /// </summary>
    private static void PropertyChangedCallback(DependencyObject d,
                                                DependencyPropertyChangedEventArgs e)
    {
        if (d is System.Windows.Controls.DataGrid dataGrid)
        {
            var newValue = e.NewValue;
            if (newValue is bool isEnable)
            {
                if (isEnable)
                {
                    Go(dataGrid);
                }
            }
        }
    }

    /// <summary>
    /// Each call appends four bindings to the grid's CommandBindings. The handlers are static and
    /// find the grid again through the sender argument.
    /// </summary>
    private static void Go(System.Windows.Controls.DataGrid dataGrid)
    {
        dataGrid.CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy,
                                                        OnCopy!,
                                                        CanCopy!));
        dataGrid.CommandBindings.Add(new CommandBinding(ApplicationCommands.Cut,
                                                        OnCut!,
                                                        CanCut!));
        dataGrid.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste,
                                                        OnPaste!,
                                                        CanPaste!));
        dataGrid.CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete,
                                                        OnDelete!,
                                                        CanDelete!));
    }

    #region Command

    private static void CanCopy(object sender, CanExecuteRoutedEventArgs e)
    {
    }

    private static void OnCopy(object sender, ExecutedRoutedEventArgs e)
    {
    }

    private static void CanCut(object sender, CanExecuteRoutedEventArgs e)
    {
        // Handled and CanExecute are set up front, so a sender that is not a DataGrid reports the
        // command as unavailable.
        e.Handled = true;
        e.CanExecute = false;

        if (sender is System.Windows.Controls.DataGrid dataGrid)
        {
            // Cut is allowed only when both Copy and Delete would run against this same grid with
            // the same parameter.
            bool isCopyable   = ApplicationCommands.Copy.CanExecute(e.Parameter, dataGrid);
            bool isDeletable = ApplicationCommands.Delete.CanExecute(e.Parameter, dataGrid);
            e.CanExecute = isCopyable && isDeletable;
        }
    }

    private static void OnCut(object sender, ExecutedRoutedEventArgs e)
    {
        e.Handled = true;

        if (sender is System.Windows.Controls.DataGrid dataGrid)
        {
            // Copy is executed before Delete, so whatever handles Copy still sees the selected
            // values before they are set to empty.
            Clipboard.Clear();

            ApplicationCommands.Copy.Execute(e.Parameter, dataGrid);
            ApplicationCommands.Delete.Execute(e.Parameter, dataGrid);
        }
    }

    private static void CanPaste(object sender, CanExecuteRoutedEventArgs e)
    {
        e.Handled = true;
        e.CanExecute = false;

        if (sender is not System.Windows.Controls.DataGrid)
            return;


        // CSV is checked before plain text, so content carrying both formats goes to the CSV
        // path.
        if (Clipboard.ContainsText(TextDataFormat.CommaSeparatedValue))
        {
            // csv format
            e.CanExecute = true;

            return;
        }

        if (Clipboard.ContainsText(TextDataFormat.Text))
        {
            e.CanExecute = true;
        }
    }

    private static void OnPaste(object sender, ExecutedRoutedEventArgs e)
    {
        e.Handled = true;

        if (sender is System.Windows.Controls.DataGrid dataGrid)
        {
            // Uses the same order as CanPaste: CSV first, and plain text only when no CSV is
            // present.
            if (Clipboard.ContainsText(TextDataFormat.CommaSeparatedValue))
            {
                // csv format
                var csv = Clipboard.GetText(TextDataFormat.CommaSeparatedValue);
                // The CSV clipboard text is handed as-is to the CSV reader.
                PasteCsv(csv,
                         dataGrid);

                return;
            }

            if (Clipboard.ContainsText(TextDataFormat.Text))
            {
                var text = Clipboard.GetText(TextDataFormat.Text);
                PasteText(dataGrid, text);
            }
        }
    }

    private static void PasteCsv(String csvText,
                                 System.Windows.Controls.DataGrid dataGrid)
    {
        // Records are split on CRLF using invariant culture. Only the raw string fields of each
        // record are used.
        var csvConfig = new CsvConfiguration(System.Globalization.CultureInfo.InvariantCulture)
                        {
                            NewLine = "\r\n",
                        };

        using var reader = new CsvReader(new StringReader(csvText), csvConfig);

        // The paste is anchored at the smallest selected column display index and the smallest
        // selected row index. The end values are ignored, so the pasted block can extend past the
        // selection. With no selected cells, both begin values stay at Int32.MaxValue and the loop
        // below does not run.
        var (columnBeginIndex, _, rowBeginIndex, _) = GetSelectedCellBoundingRange(dataGrid);
        // Each grid row from the anchor onward consumes one CSV record, even when the row item is
        // neither a TableRowViewModel nor an ObservableRow. Example: with the anchor at row 2,
        // column 1, the text "a,b\r\nc,d" writes a and b into row 2, columns 1 and 2, then c and d
        // into row 3.
        for (Int32 i = rowBeginIndex; i < dataGrid.Items.Count; i++)
        {
            // Stops when the CSV runs out. Records left over after the last item in Items are
            // never read, so they are dropped.
            if (!reader.Read())
            {
                return;
            }

            if (reader.Parser.Record is not null)
            {
                if (dataGrid.Items[i] is TableRowViewModel row)
                {
                    Int32 b = 0;
                    // a walks display indexes from the anchor column and b walks the record's
                    // fields. Fields beyond the last column, and columns beyond the last field,
                    // are left untouched.
                    for (Int32 a = columnBeginIndex; a < dataGrid.Columns.Count; a++)
                    {
                        if (b >= reader.Parser.Record.Length)
                        {
                            break;
                        }

                        // A cell that does not resolve still uses up its field, because b is
                        // incremented either way.
                        if (GetObservableCell(new DataGridCellInfo(row, dataGrid.ColumnFromDisplayIndex(a))) is { } cell)
                            cell.TextValue = reader.Parser.Record[b];
                        b++;
                    }
                }
                else
                {
                    if (dataGrid.Items[i] is ObservableRow observableRow)
                    {
                        Int32 b = 0;
                        for (Int32 a = columnBeginIndex; a < dataGrid.Columns.Count; a++)
                        {
                            if (b >= reader.Parser.Record.Length)
                            {
                                break;
                            }

                            if (GetObservableCell(new DataGridCellInfo(observableRow, dataGrid.ColumnFromDisplayIndex(a))) is { } cell)
                                cell.TextValue = reader.Parser.Record[b];

                            b++;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes the entire text, including any line breaks or tabs, into the single current cell.
    /// Nothing happens when that cell does not resolve to an ObservableCell.
    /// </summary>
    private static void PasteText(System.Windows.Controls.DataGrid dataGrid,
                                  System.String                    x)
    {
        if (GetObservableCell(dataGrid.CurrentCell) is { } item)
        {
            item.TextValue = x;
        }
    }

    private static void CanDelete(object sender, CanExecuteRoutedEventArgs e)
    {
        e.Handled = true;

        if (sender is System.Windows.Controls.DataGrid dataGrid)
        {
            // Delete is available whenever at least one cell is selected, whether or not those
            // cells resolve to ObservableCells.
            e.CanExecute = dataGrid.SelectedCells.Any();
        }
    }

    private static void OnDelete(object sender, ExecutedRoutedEventArgs e)
    {
        e.Handled = true;

        if (sender is System.Windows.Controls.DataGrid dataGrid)
        {
            // Cells that do not map to an ObservableCell are skipped without notice.
            foreach (var cell in dataGrid.SelectedCells)
            {
                if (GetObservableCell(cell) is { } item)
                {
                    // Set default value

                    item.TextValue = "";
                }
            }
        }
    }

    /// <summary>
    /// Resolves a cell by using the column header, which must be a string, as the key into the
    /// row's cells. A TableRowViewModel is tried through its Row first. If that yields nothing, the
    /// item is tried as an ObservableRow. Null is returned when neither lookup succeeds, for
    /// example for a column whose header is not a string.
    /// </summary>
    private static ObservableCell? GetObservableCell(DataGridCellInfo cellInfo)
    {
        if (cellInfo.Item is TableRowViewModel rowVm)
        {
            if (cellInfo.Column.Header is String columnName)
            {
                if (rowVm.Row is { } row)
                {
                    if (row.TryGetValue(columnName, out var cell1))
                    {
                        return cell1;
                    }
                }
            }
        }

        var observableRow = cellInfo.Item as ObservableRow;
        if (observableRow is not null)
        {
            if (cellInfo.Column.Header is String columnName)
            {
                if (observableRow.TryGetValue(columnName, out var cell2))
                {
                    return cell2;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the smallest and largest column display index and row index over all selected cells.
    /// Example: cells at column 3, row 5 and column 1, row 7 give (1, 3, 5, 7). A cell whose item
    /// is not found in Items, where IndexOf gives -1, widens the column range but not the row
    /// range.
    /// </summary>
    private static (Int32 columnBegin, Int32 columnEnd, Int32 rowBegin, Int32 rowEnd) GetSelectedCellBoundingRange(System.Windows.Controls.DataGrid dataGrid)
    {
        var columnIndexMin = Int32.MaxValue;
        var columnIndexMax = Int32.MinValue;
        var rowIndexMin    = Int32.MaxValue;
        var rowIndexMax    = Int32.MinValue;

        foreach (var cellInfo in dataGrid.SelectedCells)
        {
            /* カラムインデックスによる範囲 */
            columnIndexMin = Math.Min(columnIndexMin, cellInfo.Column.DisplayIndex);
            columnIndexMax = Math.Max(columnIndexMax, cellInfo.Column.DisplayIndex);

            /* 行インデックスによる範囲 */
            var currentRowIdx = dataGrid.Items.IndexOf(cellInfo.Item);
            if (currentRowIdx != -1)
            {
                rowIndexMin = Math.Min(rowIndexMin, currentRowIdx);
                rowIndexMax = Math.Max(rowIndexMax, currentRowIdx);
            }
        }

        return (columnIndexMin, columnIndexMax, rowIndexMin, rowIndexMax);
    }

    #endregion
}
