/*
 * Columns of an ObservableTable as renameable observable objects, plus the collection that creates
 * them. New columns get their names from a naming function given at construction, such as one of
 * the static helpers here. Lookups and removal by name go through IndexOf, and EnsureCount grows
 * or shrinks the list at its end.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;

using CommunityToolkit.Mvvm.ComponentModel;

using Cydevex.Extensions.Collections.Bidimensional;


namespace Cydevex.Extensions.Collections.Table.Generic;


/// <summary>
/// テーブルのくくり
/// </summary>
[DebuggerDisplay("{Name}")]
public class ObservableTableColumn<T> : ObservableObject
{
    private string _name;


    internal ObservableTableColumn(ObservableTable<T> table, string name)
    {
        Table = table;
        _name = name;
    }


    public ObservableTable<T> Table { get; }


    /// <summary>
    /// テーブルのくくり名
    /// </summary>
    public string Name
    {
        get => _name;
        set
        {
            SetProperty(ref _name, value);
        }
    }
}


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


    /// <summary>
    /// Both helpers count from one: index 0 gives "1" and "Column 1".
    /// </summary>
    static public string Index(int index) => $"{index + 1}";
    static public string ColumnPlusIndex(int index) => $"Column {index + 1}";
    static public string Excel(int index) => ExcelCellPosition.ToExcelColumn(index);

    /// <summary>
    /// Names come from the array while it lasts; with two names, index 2 falls back to "Column 3".
    /// </summary>
    static public Func<int, string> FromArray(string[] columnNames)
    {
        return i => i >= columnNames.Length ? ColumnPlusIndex(i) : columnNames[i];
    }


    /// <summary>
    /// Returns the position of the first column whose name matches under invariant-culture
    /// comparison, or -1 when none does.
    /// </summary>
    public int IndexOf(string columnName)
    {
        var column = this.FirstOrDefault(x => x.Name.Equals(columnName, StringComparison.InvariantCulture));
        if (column == null)
        {
            return -1;
        }
        return IndexOf(column);
    }


    public ObservableTableColumn<T> AddNew()
    {
        // The name is taken from the count before adding, so the new last column gets the name for
        // its own position.
        var name = _getName(this.Count);

        var column = new ObservableTableColumn<T>(Table, name);
        Add(column);
        return column;
    }

    public void InsertNew(int index)
    {
        var name = _getName(this.Count);

        var column = new ObservableTableColumn<T>(Table, name);
        Insert(index, column);
    }


    public void Remove(string columnName)
    {
        var index = IndexOf(columnName);
        if (index == -1)
        {
            return;
        }
        this.RemoveAt(index);
    }


    /// <summary>
    /// Adds or removes columns at the end until Count equals the argument; with 5 columns,
    /// EnsureCount(3) gives note = -2 and removes the last column twice.
    /// </summary>
    public void EnsureCount(int column)
    {
        var note = column - Count;
        if (note > 0)
        {
            for (int i = 0; i < note; i++)
            {
                AddNew();
            }
        }
        else if (note < 0)
        {
            for (int i = note; i < 0; i++)
            {
                RemoveAt(Count - 1);
            }
        }
    }
}
