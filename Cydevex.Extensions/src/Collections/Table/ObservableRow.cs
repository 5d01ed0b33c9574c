/*
 * Holds one table row as a list of cells, one per column by position, and lets callers look up
 * cells by column name through the table's columns. The cell count only grows with the column
 * count. Every change to the cell list or to the row number is reported to the owning table.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using Reactive.Bindings.Extensions;

namespace Cydevex.Extensions.Collections.Table;

public sealed class ObservableRow : ObservableCollection<ObservableCell>
{
    /// <summary>
    /// Holds the subscription to the column count for the row's lifetime.
    /// </summary>
    private readonly CompositeDisposable _d = [];
    private int _number;

    public ObservableRow(ObservableTable table)
    {
        Table = table;

        // Takes the column count at creation, then follows it, so a column added later gets a
        // cell in this row.
        foreach (var column in Columns)
        {
            Add(new ObservableCell(table));
        }
        Columns.ObserveProperty(x => x.Count).Subscribe(OnCountChanged).AddTo(_d);
    }

    public int Number
    {
        get => _number;
        set
        {
            if (_number == value)
            {
                return;
            }

            // The old value is kept so the table receives both the new and the old number, after
            // PropertyChanged has been raised.
            var oldValue = _number;
            _number = value;
            RaisePropertyChanged(nameof(Number));
            Table.RowNumberChanged(this, value, oldValue);
        }
    }

    [JsonIgnore] public ObservableTable Table { get; }
    [JsonIgnore] public ObservableColumnCollection Columns => Table.Columns;

    /// <summary>
    /// Keys and Values follow column order; Values looks up each cell by name, so duplicate column
    /// names yield the first such column's cell more than once.
    /// </summary>
    public IEnumerable<string> Keys => Columns.Select(x => x.Name);

    public IEnumerable<ObservableCell> Values => Keys.Select(GetCell);

    public bool ContainsKey(string key)
    {
        return Columns.Any(x => x.Name.Equals(key, StringComparison.InvariantCulture));
    }

    public bool TryGetValue(string key, [MaybeNullWhen(false)] out ObservableCell value)
    {
        if (ContainsKey(key))
        {
            value = GetCell(key);
            return true;
        }

        value = null;
        return false;
    }

    public ObservableCell GetCell(string columnName)
    {
        // An unknown name gives -1, which makes the indexer throw ArgumentOutOfRangeException;
        // TryGetValue checks ContainsKey first to avoid that.
        var columnIndex = Columns.IndexOf(columnName);
        return this[columnIndex];
    }

    public void EnsureColumnCount(int count)
    {
        // Grows only: when columns are removed, the row keeps its extra cells.
        var diff = count - Count;
        if (diff > 0)
        {
            for (var i = 0; i < diff; i++)
            {
                Add(new ObservableCell(Table));
            }
        }
    }


    private void OnCountChanged(int obj)
    {
        EnsureColumnCount(obj);
    }

    protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        base.OnCollectionChanged(e);
        Table.RowChanged(this, e);
    }

    private void RaisePropertyChanged([CallerMemberName] string? name = null)
    {
        OnPropertyChanged(new PropertyChangedEventArgs(name));
    }
}
