/*
 * Holds the ordered columns of an ObservableTable, raising the usual collection-change
 * notifications, and names each new column with a naming function fixed at construction. The
 * static helpers build such functions: one-based numbers, "Column n", spreadsheet-style letters,
 * or an array with a fallback. AddNew, InsertNew and EnsureCount create columns bound to the same
 * table, while lookup and removal by name use an invariant-culture comparison.
 */
using Cydevex.Extensions.Collections.Bidimensional;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;

namespace Cydevex.Extensions.Collections.Table;

[DebuggerDisplay("Count = {Count}")]
public class ObservableTableColumnCollection<T> : ObservableCollection<ObservableTableColumn<T>>
{
    private readonly Func<int, string> _getName;

    internal ObservableTableColumnCollection(ObservableTable<T> table, Func<int, string> getName)
    {
        Table = table;
        _getName = getName;
    }

    public ObservableTable<T> Table { get; }
    public static string Index(int index) => $"{index + 1}";
    public static string ColumnPlusIndex(int index) => $"Column {index + 1}";
    public static string Excel(int index) => ExcelCellPosition.ToExcelColumn(index);
    /// <summary>
    /// Indices past the array fall back to "Column n"; with {"A","B"}, index 1 gives "B" and index
    /// 2 gives "Column 3".
    /// </summary>
    public static Func<int, string> FromArray(string[] columnNames) => i =>
      i >= columnNames.Length ? ColumnPlusIndex(i) : columnNames[i];

    public int IndexOf(string columnName)
    {
        // When names repeat, only the first match counts; no match yields -1.
        var column = this.FirstOrDefault(x => x.Name.Equals(columnName, StringComparison.InvariantCulture));
        return column == null ? -1 : IndexOf(column);
    }

    public ObservableTableColumn<T> AddNew()
    {
        var columnName = _getName(Count);
        var column = new ObservableTableColumn<T>(Table, columnName);
        Add(column);
        return column;
    }

    public void InsertNew(int index)
    {
        // The name comes from the current count, not the insert position, so inserting at 0 into
        // two columns names it as index 2.
        var columnName = _getName(Count);
        var column = new ObservableTableColumn<T>(Table, columnName);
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
    /// Adds or removes columns at the end until Count equals column; Count 5 and column 3 give diff
    /// -2, removing the last two.
    /// </summary>
    public void EnsureCount(int column)
    {
        var diff = column - Count;
        if (diff > 0)
        {
            for (int i = 0; i < diff; i++)
            {
                AddNew();
            }
        }
        else if (diff < 0)
        {
            for (int i = diff; i < 0; i++)
            {
                RemoveAt(Count - 1);
            }
        }
    }

    protected override void InsertItem(int index, ObservableTableColumn<T> item) => base.InsertItem(index, item);
    protected override void SetItem(int index, ObservableTableColumn<T> item) => base.SetItem(index, item);
    protected override void MoveItem(int oldIndex, int newIndex) => base.MoveItem(oldIndex, newIndex);
    protected override void RemoveItem(int index) => base.RemoveItem(index);
}
