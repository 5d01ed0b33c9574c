/*
 * Holds a table's rows and keeps each row's Number equal to its 1-based position. After every
 * insert, replace, move or remove, the base collection logic runs first and then all rows are
 * renumbered. Each change is also passed on to the owning table.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Text.Json.Serialization;

namespace Cydevex.Extensions.Collections.Table;

public sealed class ObservableRowCollection : ObservableCollection<ObservableRow>
{
    public ObservableRowCollection(ObservableTable table)
    {
        Table = table;
    }

    public ObservableRowCollection(ObservableTable table, IEnumerable<ObservableRow> rows) : base(rows)
    {
        Table = table;
    }

    [JsonIgnore]
    public ObservableTable Table { get; }

    [JsonIgnore]
    public ObservableColumnCollection Columns => Table.Columns;

    public ObservableRow AddNew()
    {
        // The new row reads Table.Columns to create one cell per column, so it already has its
        // cells when it joins the list.
        var item = new ObservableRow(Table);
        Add(item);
        return item;
    }

    public ObservableRow InsertNew(int index)
    {
        var item = new ObservableRow(Table);
        // An index outside 0..Count makes Insert throw ArgumentOutOfRangeException, and the row
        // just created is then not added.
        Insert(index, item);
        return item;
    }

    /// <summary>
    /// Removes a column from the shared Columns, not a row. An unknown name is ignored.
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
    /// Only grows. Existing rows beyond count are kept.
    /// </summary>
    public void EnsureCount(int count)
    {
        for (var i = 0; i < count; i++)
        {
            // With count 3 and one existing row, i = 1 and i = 2 each add a row, giving 3 rows.
            if (i >= Count)
            {
                AddNew();
            }
        }
    }

    /// <summary>
    /// Numbers are 1-based and follow list order. Every row is revisited after each change.
    /// </summary>
    private void UpdateRowNumber()
    {
        for (var i = 0; i < Count; i++)
        {
            // A row that did not move keeps its number, and the Number setter then raises nothing.
            this[i].Number = i + 1;
        }
    }

    /// <summary>
    /// The base call runs first, so the CollectionChanged event fires before the numbers are
    /// updated.
    /// </summary>
    protected override void InsertItem(int index, ObservableRow item)
    {
        base.InsertItem(index, item);
        UpdateRowNumber();
    }

    protected override void SetItem(int index, ObservableRow item)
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

    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
        base.OnCollectionChanged(e);
        Table.RowCollectionChanged(this, e);
    }
}
