/*
 * Holds the rows of a generic table and keeps each row's Number equal to its 1-based position,
 * renumbering every row after any insert, replace, move or removal. It can add or insert new rows
 * and grow or trim to a wanted count.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace Cydevex.Extensions.Collections.Table;

[DebuggerDisplay("Count = {Count}")]
public class ObservableTableRowCollection<T> : ObservableCollection<ObservableTableRow<T>>
{
    internal ObservableTableRowCollection(ObservableTable<T> table)
    {
        Table = table;
    }

    public ObservableTable<T> Table { get; }

    public ObservableTableColumnCollection<T> Columns => Table.Columns;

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
    /// Removes the named column from the table's columns, not a row; an unknown name changes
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

    public void EnsureCount(int row)
    {
        // With 5 rows, EnsureCount(3) gives diff -2 and removes the last two; EnsureCount(7) adds
        // two at the end.
        var diff = row - Count;
        if (diff > 0)
        {
            for (var i = 0; i < diff; i++)
            {
                AddNew();
            }
        }
        else if (diff < 0)
        {
            for (var i = diff; i < 0; i++)
            {
                RemoveAt(Count - 1);
            }
        }
    }

    private void UpdateRowNumber()
    {
        // Walks all rows each time, so inserting at 0 into three rows renumbers them 2, 3 and 4.
        for (var i = 0; i < Count; i++)
        {
            this[i].Number = i + 1;
        }
    }

    protected override void InsertItem(int index, ObservableTableRow<T> item)
    {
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
