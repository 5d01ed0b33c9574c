using Cydevex.Extensions.Collections.Table;

namespace Cydevex.JukeDoX4.Edit.DataGrid.Editor;

/// <summary>
/// One row of the table as the grid shows it. The grid's columns bind "[name].TextValue", so the
/// row is read by column name; the paste behaviour reads it by index.
/// </summary>
public sealed class TableRowViewModel
{
    public TableRowViewModel(ObservableRow row)
    {
        Row = row;
    }

    public ObservableRow Row { get; }

    public ObservableCell this[string columnName] => Row.GetCell(columnName);

    public ObservableCell this[int index] => Row[index];
}
