/*
 * Holds one value at a row–column crossing of an ObservableTable and raises change notifications
 * when that value is reassigned.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Diagnostics;

namespace Cydevex.Extensions.Collections.Table.Generic;


/// <summary>
/// テーブルの物理的なセル要素。
/// </summary>
[DebuggerDisplay("{Value} Row={Row} Column={Column}")]
public class ObservableTableCell<T> : ObservableObject
{
    private T _value; // nullable


    internal ObservableTableCell(ObservableTable<T> table, ObservableTableRow<T> row, ObservableTableColumn<T> column)
    {
        Table = table;
        Row = row;
        Column = column;
        // Without an initial value the cell starts at default(T), which is null for reference
        // types.
        _value = default!;
    }

    internal ObservableTableCell(ObservableTable<T> table, ObservableTableRow<T> row, ObservableTableColumn<T> column, T value)
    {
        Table = table;
        Row = row;
        Column = column;
        _value = value;
    }


    public ObservableTable<T> Table { get; }
    public ObservableTableRow<T> Row { get; }
    public ObservableTableColumn<T> Column { get; }


    public T Value
    {
        get { return _value; }
        set
        {
            // SetProperty notifies only when the new value differs by the default equality
            // comparer, so assigning an equal value is silent.
            SetProperty(ref _value, value);
        }
    }
}
