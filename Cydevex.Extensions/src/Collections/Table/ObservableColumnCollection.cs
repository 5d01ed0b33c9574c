/*
 * Keeps a table's columns in order and names each new column by passing an index to a naming
 * function. After the usual change event, it forwards every collection change to the owning table.
 * The static helpers supply such naming functions, and rows watch this collection's Count to grow
 * their cells.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json.Serialization;
using Cydevex.Extensions.Collections.Bidimensional;

namespace Cydevex.Extensions.Collections.Table;

public class ObservableColumnCollection : ObservableCollection<ObservableColumn>
{
    private readonly Func<int, string?> _getName;

    public ObservableColumnCollection(ObservableTable table, Func<int, string?> getName)
    {
        Table = table;
        _getName = getName;
    }

    public ObservableColumnCollection(ObservableTable table, IEnumerable<ObservableColumn> columns,
        Func<int, string?> getName) : base(columns)
    {
        Table = table;
        _getName = getName;
    }

    [JsonIgnore]
    public ObservableTable Table { get; }

    public static string Index(int index)
    {
        return $"{index + 1}";
    }

    public static string ColumnPlusIndex(int index)
    {
        return $"Column {index + 1}";
    }

    public static string Excel(int index)
    {
        return ExcelCellPosition.ToExcelColumn(index);
    }

    /// <summary>
    /// Names past the end of the array fall back to ColumnPlusIndex: for {"A", "B"}, index 1 gives
    /// "B" and index 2 gives "Column 3".
    /// </summary>
    public static Func<int, string> FromArray(string[] columnNames)
    {
        return i => i >= columnNames.Length ? ColumnPlusIndex(i) : columnNames[i];
    }

    public int IndexOf(string columnName)
    {
        // Compares with the invariant culture and takes the first match, so with duplicate names
        // only the first column's index is found; returns -1 when none matches.
        var item = this.FirstOrDefault(x => x.Name.Equals(columnName, StringComparison.InvariantCulture));
        if (item is null)
        {
            return -1;
        }

        return IndexOf(item);
    }

    public void AddNew()
    {
        var columnName = _getName(Count);
        var column = new ObservableColumn(Table, columnName!);
        Add(column);
    }

    public void InsertNew(int index)
    {
        // The name comes from the count before the insert, not from index: inserting at 0 into two
        // default-named columns puts "Column 3" at the front.
        var columnName = _getName(Count);
        var column = new ObservableColumn(Table, columnName!);
        Insert(index, column);
    }

    public void Remove(string columnName)
    {
        var index = IndexOf(columnName);
        if (index == -1)
        {
            return;
        }

        RemoveAt(index);
    }

    /// <summary>
    /// Only appends until Count reaches count; a smaller count removes nothing.
    /// </summary>
    public void EnsureCount(int count)
    {
        for (var i = 0; i < count; i++)
        {
            if (i >= Count)
            {
                AddNew();
            }
        }
    }

    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
        base.OnCollectionChanged(e);
        Table.ColumnCollectionChanged(this, e);
    }
}
