/*
 * Links a DataGrid to a DataGridPosition object. Setting the Receiver property subscribes a
 * handler to its move requests and keeps that handler in a private attached property on the same
 * grid. Each request runs on the grid's dispatcher. There the row is looked up by index in an
 * ItemsSource list of TableRowViewModel and the column by index in the grid's columns, and then
 * the grid sets its current cell and scrolls to it. A grid whose ItemsSource is not such a list
 * ignores requests.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Cydevex.Extensions;
using Cydevex.Extensions.Collections.Bidimensional;
using Cydevex.JukeDoX4.Edit.DataGrid.Editor;

namespace Cydevex.JukeDoX4.Edit.DataGrid.Highlight;

using DataGrid = System.Windows.Controls.DataGrid;

public static class DataGridPositionBehavior
{
    public static readonly DependencyProperty ReceiverProperty = DependencyProperty.RegisterAttached(
        name: "Receiver",
        propertyType: typeof(DataGridPosition),
        ownerType: typeof(DataGridPositionBehavior),
        defaultMetadata: new PropertyMetadata(
            defaultValue: null,
            propertyChangedCallback: ReceiverChanged)
    );

    /// <summary>
    /// It has no accessors, so only ReceiverChanged reads and writes it.
    /// </summary>
    private static readonly DependencyProperty MoveHandlerProperty = DependencyProperty.RegisterAttached(
        name: "MoveHandler",
        propertyType: typeof(EventHandler<EventArgs<Position2D>>),
        ownerType: typeof(DataGridPositionBehavior));

    private static void ReceiverChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not System.Windows.Controls.DataGrid dataGrid)
        {
            return;
        }

        // Unsubscribing from the previous receiver first stops the old receiver from still moving
        // this grid.
        if (e.OldValue is DataGridPosition oldPosition
            && dataGrid.GetValue(MoveHandlerProperty) is EventHandler<EventArgs<Position2D>> oldHandler)
        {
            oldPosition.MoveRequested -= oldHandler;
            dataGrid.ClearValue(MoveHandlerProperty);
        }

        if (e.NewValue is DataGridPosition dataGridPosition)
        {
            // The handler is kept on the grid so it can be removed when the receiver changes.
            EventHandler<EventArgs<Position2D>> handler = (_, args) => OnMoveRequested(dataGrid, args);
            dataGrid.SetValue(MoveHandlerProperty, handler);
            dataGridPosition.MoveRequested += handler;
        }
    }

    private static void OnMoveRequested(DataGrid dataGrid, EventArgs<Position2D> args)
    {
        // Queued on the dispatcher because the request may come from any thread.
        dataGrid.Dispatcher.InvokeAsync(callback: () =>
        {
            if (dataGrid.ItemsSource is System.Collections.Generic.IReadOnlyList<TableRowViewModel> rows)
            {
                // ElementAtOrDefault gives null for a negative or out-of-range index, for example
                // row 10 of 4 rows, so such a request ends silently.
                var row = rows.ElementAtOrDefault(index: args.Value.RowIndex);

                if (row is null)
                {
                    return;
                }

                var columns = dataGrid.Columns;

                // An out-of-range column skips selection and falls through to scrolling only the
                // row.
                var dataGridColumn = columns.ElementAtOrDefault(index: args.Value.ColumnIndex);

                if (dataGridColumn is not null)
                {
                    // Items reflects sorting and filtering, so the current cell uses the same source
                    // row as the scroll, found among the displayed items.
                    var items = dataGrid.Items.OfType<object>();
                    
                    var rowItem = items.FirstOrDefault(item => ReferenceEquals(item, row));

                    // If the row is not among the displayed items, for instance because it is
                    // filtered out, the current cell is left alone and only the row scroll below
                    // runs.
                    if (rowItem is not null)
                    {
                        dataGrid.CurrentCell = new DataGridCellInfo(
                            item: rowItem,
                            column: dataGridColumn);

                        dataGrid.ScrollIntoView(
                            item: row,
                            column: dataGridColumn);
                        
                        return;
                    }
                }

                dataGrid.ScrollIntoView(item: row);
            }
        });
    }

    public static void SetReceiver(DependencyObject element, DataGridPosition value)
    {
        element.SetValue(dp: ReceiverProperty, value: value);
    }

    /// <summary>
    /// Returns null when no receiver has been set, which is the registered default.
    /// </summary>
    public static DataGridPosition GetReceiver(DependencyObject element)
    {
        return (DataGridPosition)element.GetValue(dp: ReceiverProperty);
    }
}
