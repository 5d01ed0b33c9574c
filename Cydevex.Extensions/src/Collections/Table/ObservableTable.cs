/*
 * Owns a named grid of text cells, made of a column collection plus a row collection, and turns
 * every change reported by those children into one Modified event. Cells, columns, rows and the
 * two collections each call one of the notification methods below. Each of those methods ignores
 * its arguments and raises Modified; only a change of Name raises PropertyChanged. Helpers map
 * between cells and row/column positions, grow the grid, and give a flat 2D view or a text dump.
 */
using System.Text;
using System.Text.Json.Serialization;
using CommunityToolkit.HighPerformance;
using Microsoft.CodeAnalysis.CSharp;
using Cydevex.Extensions.Collections.Bidimensional;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace Cydevex.Extensions.Collections.Table;

public sealed class ObservableTable : INotifyPropertyChanged
{
    private string _name;

    public ObservableTable(string? name = null, Func<int, string?>? columnName = null)
    {
        _name = name ?? "";
        // Without a naming function, columns are named "Column 1", "Column 2" and so on.
        columnName ??= ObservableColumnCollection.ColumnPlusIndex;
        // Columns must exist before any row is created, because each row reads Table.Columns in
        // its constructor to size its cells.
        Columns = new ObservableColumnCollection(this, columnName);
        Rows = new ObservableRowCollection(this);
    }

    [JsonPropertyName("Name")]
    public string Name
    {
        get => _name;
        set => SetProperty(ref _name, value);
    }

    public ObservableColumnCollection Columns { get; }
    public ObservableRowCollection Rows { get; }

    public event PropertyChangedEventHandler? PropertyChanged;
    public event EventHandler? Modified;

    public ReadOnlyMemory2D<ObservableCell> ToReadOnlyMemory2D()
    {
        // Flattens the rows in order into one array: with 2 rows and 3 columns, row 1 column 0
        // sits at index 3. The layout holds only when every row has exactly Columns.Count cells.
        return new ReadOnlyMemory2D<ObservableCell>(Rows.SelectMany(x => x).ToArray(), Rows.Count, Columns.Count);
    }

    /// <summary>
    /// Grows only. Rows are added first, then columns, which every row follows with its own
    /// cells; the loop leaves such rows as they are.
    /// </summary>
    public void EnsureSize(int row, int column)
    {
        Rows.EnsureCount(row);
        Columns.EnsureCount(column);
        foreach (var r in Rows)
        {
            r.EnsureColumnCount(column);
        }
    }

    public Position2D GetPosition(ObservableCell cell)
    {
        // Searches each row in turn and matches the cell by reference, since cells do not override
        // Equals; a cell found in no row gives Position2D.Invalid.
        var row = Rows.FirstOrDefault(x => x.Contains(cell));
        if (row is null)
        {
            return Position2D.Invalid;
        }

        var rowIndex = Rows.IndexOf(row);
        var columnIndex = row.IndexOf(cell);
        return new Position2D(rowIndex, columnIndex);
    }

    public ObservableCell? GetCell(Position2D position2D)
    {
        // Out-of-range positions give null instead of throwing.
        if (IsValid(position2D))
        {
            return Rows[position2D.RowIndex][position2D.ColumnIndex];
        }

        return null;
    }

    public bool IsValid(Position2D position2D)
    {
        return position2D.RowIndex >= 0 && position2D.RowIndex < Rows.Count
               && position2D.ColumnIndex >= 0 && position2D.ColumnIndex < Columns.Count;
    }

    public IEnumerable<Position2D> All()
    {
        return Position2D.Range(Rows.Count, Columns.Count);
    }

    private void SetProperty<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T?>.Default.Equals(field, value))
        {
            return;
        }
        
        field = value;
        OnPropertyChanged(propertyName);
    }

    private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public override string ToString()
    {
        var builder = new StringBuilder();
        // Writes the name line, then a line of column names, then one line per row. Each value is
        // escaped as a C# string body without quotes and followed by ", ", including the last one.
        builder.AppendLine(Name);

        foreach (var c in Columns)
        {
            builder.Append($"{SymbolDisplay.FormatLiteral(c.Name, false)}, ");
        }

        builder.AppendLine();

        foreach (var row in Rows)
        {
            foreach (var cell in row)
            {
                builder.Append($"{SymbolDisplay.FormatLiteral(cell.TextValue, false)}, ");
            }

            builder.AppendLine();
        }

        return builder.ToString();
    }

    /// <summary>
    /// Raised with EventArgs.Empty, so subscribers learn only that something changed, not what.
    /// </summary>
    private void OnModified()
    {
        Modified?.Invoke(this, EventArgs.Empty);
    }

    public void CellUpdated(ObservableCell cell, string s)
    {
        OnModified();
    }

    public void RowNumberChanged(ObservableRow observableRow, int i, int value)
    {
        OnModified();
    }

    public void RowChanged(ObservableRow observableRow, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
    {
        OnModified();
    }

    public void RowCollectionChanged(ObservableRowCollection observableRowCollection, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
    {
        OnModified();
    }

    public void ColumnCollectionChanged(ObservableColumnCollection observableColumnCollection, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
    {
        OnModified();
    }

    public void ColumnChanged(ObservableColumn observableColumn, string value)
    {
        OnModified();
    }
}
