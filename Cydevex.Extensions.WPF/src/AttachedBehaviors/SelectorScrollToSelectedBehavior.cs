/*
 * Scrolls a ListBox or DataGrid to a newly selected item while the attached ScrollToSelected flag
 * is true. The flag's change callback adds the SelectionChanged handler on a false-to-true change
 * and removes it on a true-to-false change. The handler then brings the first added item into
 * view.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Cydevex.Extensions.WPF.AttachedBehaviors;

/// <summary>
/// DataGrid、ListBoxなどでSelectedItemの場所までスクロールするビヘイビア
/// </summary>
public static class SelectorScrollToSelectedBehavior
{
    public static readonly DependencyProperty ScrollToSelectedProperty =
        DependencyProperty.RegisterAttached(nameof(ScrollToSelectedProperty).Replace("Property", ""), typeof(bool), typeof(SelectorScrollToSelectedBehavior), new PropertyMetadata(false, ScrollSelectedToChanged));

    private static void ScrollSelectedToChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Only Selector targets get the subscription; the handler itself scrolls only ListBox and
        // DataGrid.
        if (d is Selector selector)
        {
            if (e.OldValue is false)
            {
                if (e.NewValue is true)
                {
                    selector.SelectionChanged += SelectorOnSelectionChanged;
                }
            }

            if (e.OldValue is true)
            {
                if (e.NewValue is false)
                {
                    selector.SelectionChanged -= SelectorOnSelectionChanged;
                }
            }
        }
    }

    private static void SelectorOnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (sender is Selector)
        {
            // Uses the first item in AddedItems. When a change only removed items this is null and
            // nothing scrolls; when several items were added at once, only the first is brought
            // into view.
            var selected = e.AddedItems.OfType<object>().FirstOrDefault();
            if (selected != null)
            {
                if (sender is ListBox list)
                {
                    list.ScrollIntoView(selected);
                }
                // DataGrid does not derive from ListBox, so at most one of the two branches runs.
                if (sender is DataGrid datagrid)
                {
                    datagrid.ScrollIntoView(selected);
                }
            }
        }
    }

    public static void SetScrollToSelected(DependencyObject element, bool value)
    {
        element.SetValue(ScrollToSelectedProperty, value);
    }

    public static bool GetScrollToSelected(DependencyObject element)
    {
        return (bool)element.GetValue(ScrollToSelectedProperty);
    }
}
