/*
 * Generates the columns of a DataGrid from an ObservableTable's column collection. Columns are
 * built when the table is attached and rebuilt whenever that collection changes. The change
 * handler is stored in a private attached property, so replacing the table can unsubscribe it from
 * the old column collection.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Cydevex.Extensions.Collections.Table;

namespace Cydevex.Extensions.WPF.AttachedBehaviors;

public static class ObservableTableBinder
{
    public static readonly DependencyProperty ObservableTableProperty = DependencyProperty.RegisterAttached("ObservableTable", typeof(ObservableTable), typeof(ObservableTableBinder),
                                                                                                             new PropertyMetadata(null, ObservableTableChanged));

    /// <summary>
    /// Registered without metadata, so the stored handler defaults to null.
    /// </summary>
    private static readonly DependencyProperty CopyColumnHandlerProperty = DependencyProperty.RegisterAttached("CopyColumnHandler", typeof(NotifyCollectionChangedEventHandler), typeof(ObservableTableBinder));

    public static void SetObservableTable(DependencyObject element, ObservableTable value)
    {
        element.SetValue(ObservableTableProperty, value);
    }

    public static ObservableTable GetObservableTable(DependencyObject element)
    {
        return (ObservableTable)element.GetValue(ObservableTableProperty);
    }

    private static void ObservableTableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is DataGrid dataGrid)
        {
            Do(dataGrid, e.OldValue as ObservableTable, e.NewValue as ObservableTable);
        }
    }

    private static void Do(DataGrid dataGrid, ObservableTable? oldTable, ObservableTable? newTable)
    {
        // The handler captures this dataGrid, so each grid rebuilds only its own columns.
        void CopyColumn(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (sender is ObservableColumnCollection collection)
            {
                SetColumn(dataGrid, collection);
            }
        }

        // When the table is replaced or cleared, the stored handler is detached from the old
        // table's columns. The grid's existing columns stay when the new value is null.
        if (oldTable != null)
        {
            if (dataGrid.GetValue(CopyColumnHandlerProperty) is NotifyCollectionChangedEventHandler oldHandler)
            {
                oldTable.Columns.CollectionChanged -= oldHandler;
            }
        }

        if (newTable != null)
        {
            NotifyCollectionChangedEventHandler handler = CopyColumn;
            newTable.Columns.CollectionChanged += handler;
            dataGrid.SetValue(CopyColumnHandlerProperty, handler);
            // The initial build is needed because CollectionChanged reports only later changes.
            SetColumn(dataGrid, newTable.Columns);
        }
    }

    private static void SetColumn(DataGrid dataGrid, ObservableColumnCollection columns)
    {
        // Each rebuild clears every grid column, including any defined elsewhere, before adding
        // one text column per table column.
        dataGrid.Columns.Clear();
        foreach (var column in columns)
        {
            // The binding path indexes the row by column name and reads TextValue. For a column
            // named Price it becomes "[Price].TextValue". TwoWay writes cell edits back to that
            // value.
            dataGrid.Columns.Add(new DataGridTextColumn
            {
                Header = column.Name,
                Binding = new Binding($"[{column.Name}].TextValue")
                {
                    Mode = BindingMode.TwoWay,
                },
            });
        }
    }
}
