/*
 * Holds the rows of an observable table and keeps each row's Number equal to its 1-based position.
 * Every insert, replace, move and remove made through the collection renumbers all rows
 * afterwards. New rows are created bound to the owning table, and column access is forwarded to
 * that table.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace Cydevex.Extensions.Collections.Table.Generic;

[DebuggerDisplay($"Count = {{{nameof(Count)}}}")]
public class ObservableTableRowCollection<T> : ObservableCollection<ObservableTableRow<T>>
{
    internal ObservableTableRowCollection(ObservableTable<T> table)
    {
        Table = table;
    }

    public ObservableTable<T> Table { get; }

    public ObservableTableColumnCollection<T> Columns
    {
        get => Table.Columns;
    }

    public ObservableTableRow<T> AddNew()
    {
        var item = new ObservableTableRow<T>(Table);
        Add(item);
        return item;
    }

    public ObservableTableRow<T> InsertNew(int index)
    {
        var item = new ObservableTableRow<T>(Table);
        Insert(index, item);
        return item;
    }

    /// <summary>
    /// Removes a column from the table's shared column collection, not a row; an unknown name does
    /// nothing.
    /// </summary>
    public void Remove(string columnName)
    {
        var index = Columns.IndexOf(columnName);
        if (index == -1)
        {
            return;
        }
        Columns.RemoveAt(index);
    }

    /// <summary>
    /// Adds rows with AddNew or trims them from the end until Count equals row. With 5 rows,
    /// EnsureCount(3) gives diff -2 and removes the last two.
    /// </summary>
    public void EnsureCount(int row)
    {
        var diff = row - Count;
        if (diff > 0)
        {
            for (var index = 0; index < diff; index++)
            {
                AddNew();
            }
        }
        else if (diff < 0)
        {
            for (var index = diff; index < 0; index++)
            {
                RemoveAt(Count - 1);
            }
        }
    }

    private void UpdateRowNumber()
    {
        for (var index = 0; index < Count; index++)
        {
            this[index].Number = index + 1;
        }
    }

    protected override void InsertItem(int index, ObservableTableRow<T> item)
    {
        // The base call raises the change notification before renumbering, so handlers still see
        // the old numbers.
        base.InsertItem(index, item);
        UpdateRowNumber();
    }

    protected override void SetItem(int index, ObservableTableRow<T> item)
    {
        base.SetItem(index, item);
        UpdateRowNumber();
    }

    protected override void MoveItem(int oldIndex, int newIndex)
    {
        base.MoveItem(oldIndex, newIndex);
        UpdateRowNumber();
    }

    protected override void RemoveItem(int index)
    {
        base.RemoveItem(index);
        UpdateRowNumber();
    }
}
