/*
 * Attaches to a WPF DataGrid and listens to the events of the DataGridHighlight object bound to
 * its Highlight property. Each highlight request runs on the grid's dispatcher. There the row and
 * column indices are checked against the generated containers, and the matching cell gets the
 * attached flag set to true and is remembered in a list. A reset, or detaching, sets the flag back
 * to false on every remembered cell and empties the list. Subscriptions follow both attaching and
 * detaching and changes of the bound object.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using GongSolutions.Wpf.DragDrop.Utilities;
using Microsoft.Xaml.Behaviors;
using Cydevex.Extensions.Collections.Bidimensional;
using Cydevex.Extensions.Logging;

namespace Cydevex.JukeDoX4.Edit.DataGrid.Highlight;

using DataGrid = System.Windows.Controls.DataGrid;

public sealed class DataGridHighlightBehavior : Behavior<DataGrid>
{
    public static readonly DependencyProperty HighlightProperty = DependencyProperty.Register(
        name: nameof(Highlight),
        propertyType: typeof(DataGridHighlight),
        ownerType: typeof(DataGridHighlightBehavior),
        typeMetadata: new PropertyMetadata(
            defaultValue: null,
            propertyChangedCallback: PropertyChangedCallback)
    );

    internal static Brush DefaultHighlightBorderBrush { get; } = new SolidColorBrush(Colors.Yellow);

    public DataGridHighlight? Highlight
    {
        get => GetValue(dp: HighlightProperty) as DataGridHighlight;
        set => SetValue(dp: HighlightProperty, value: value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();

        // A value bound before attaching was skipped by the change callback because no grid was
        // associated, so the subscription is made here.
        var highlight = Highlight;

        if (highlight is not null)
        {
            Initialize(dataGridHighlight: highlight);
        }
    }

    protected override void OnDetaching()
    {
        var highlight = Highlight;

        if (highlight is not null)
        {
            Finalize(dataGridHighlight: highlight);
        }

        // Once the events are unhooked no reset can reach these cells, so their flag is cleared
        // here.
        lock (_lockObject)
        {
            foreach (var cell in _highlightCells)
            {
                cell.SetValue(dp: DataGridCellHighlighting.IsHighlightingProperty, value: false);
            }

            _highlightCells.Clear();
        }

        base.OnDetaching();
    }

    /// <summary>
    /// Moves the subscriptions from the old bound object to the new one, but only while attached. A
    /// null new value just leaves the behavior unsubscribed.
    /// </summary>
    private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var highlight = d as DataGridHighlightBehavior;

        if (highlight is null)
        {
            return;
        }

        if (e.OldValue is DataGridHighlight oldActionFactory)
        {
            if (highlight.AssociatedObject is not null)
            {
                highlight.Finalize(dataGridHighlight: oldActionFactory);
            }
        }

        if (e.NewValue is DataGridHighlight newActionFactory)
        {
            if (highlight.AssociatedObject is not null)
            {
                highlight.Initialize(dataGridHighlight: newActionFactory);
            }
        }
    }
    
    private void Initialize(DataGridHighlight dataGridHighlight)
    {
        dataGridHighlight.Highlight += DataGridHighlightOnHighlight;
        dataGridHighlight.Reset += DataGridHighlightOnReset;
    }

    private void Finalize(DataGridHighlight dataGridHighlight)
    {
        dataGridHighlight.Highlight -= DataGridHighlightOnHighlight;
        dataGridHighlight.Reset -= DataGridHighlightOnReset;
    }

    /// <summary>
    /// The event may be raised from any thread, so the work is queued on the UI dispatcher. The
    /// grid is read again inside because it may have detached by then. Each guard returns silently,
    /// for example for row 5 in a grid of 3 items, or for a row scrolled out of view whose
    /// container is not generated.
    /// </summary>
    private void DataGridHighlightOnHighlight(object? sender, DataGridHighlightEventArgs e)
    {
        Dispatcher.InvokeAsync(callback: () =>
        {
            var dataGrid = AssociatedObject;

            if (dataGrid is null)
            {
                return;
            }

            var rowIndex = e.Position2D.RowIndex;

            if (rowIndex < 0)
            {
                return;
            }

            if (rowIndex >= dataGrid.Items.Count)
            {
                return;
            }

            var row = GetRow(e: e, dataGrid: dataGrid);

            if (row is null)
            {
                return;
            }

            var presenter = row.GetVisualDescendent<DataGridCellsPresenter>();

            if (presenter is null)
            {
                return;
            }

            var columnIndex = e.Position2D.ColumnIndex;

            if (columnIndex < 0)
            {
                return;
            }

            // The column index is checked against this row's cells in the presenter, not against
            // the grid's column list.
            if (columnIndex >= presenter.ItemContainerGenerator.Items.Count)
            {
                return;
            }

            // Highlighting the same cell twice stores it twice. Reset sets false on each entry, so
            // the duplicates do no harm.
            if (presenter.ItemContainerGenerator.ContainerFromIndex(index: columnIndex) is DataGridCell cell)
            {
                SetHighlight(dataGridCell: cell);
            }
        }).Task.FireAndForget();
    }

    /// <summary>
    /// Returns null when no container is generated for the row.
    /// </summary>
    private static DependencyObject? GetRow(DataGridHighlightEventArgs e, DataGrid dataGrid)
    {
        var container = dataGrid.ItemContainerGenerator.ContainerFromIndex(index: e.Position2D.RowIndex);

        return container ?? null;
    }

    private void SetHighlight(DataGridCell dataGridCell)
    {
        lock (_lockObject)
        {
            dataGridCell.SetValue(dp: DataGridCellHighlighting.IsHighlightingProperty, value: true);
            
            _highlightCells.Add(item: dataGridCell);
        }
    }

    /// <summary>
    /// Guards the list of highlighted cells, which highlight, reset and detach all change.
    /// </summary>
    private readonly object _lockObject = new ();
    private readonly List<DataGridCell> _highlightCells = new ();
    
    /// <summary>
    /// Clearing is also queued on the dispatcher, so a highlight followed by a reset at the same
    /// priority ends unhighlighted.
    /// </summary>
    private void DataGridHighlightOnReset(object? sender, EventArgs e)
    {
        Dispatcher.InvokeAsync(callback: () =>
        {
            lock (_lockObject)
            {
                foreach (var cell in _highlightCells)
                {
                    cell.SetValue(dp: DataGridCellHighlighting.IsHighlightingProperty, value: false);
                }
            
                _highlightCells.Clear();
            }
        }).Task.FireAndForget();
    }
}
