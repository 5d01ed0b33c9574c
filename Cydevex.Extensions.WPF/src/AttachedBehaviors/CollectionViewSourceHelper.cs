/*
 * Attaches an ICollectionViewSourceFilter to a CollectionViewSource in XAML: each Filter event
 * asks the filter's Filter method, and the filter's Updated event refreshes the view. The undo
 * step for each attachment is stored on the source as an action, and it runs before a new filter
 * is wired, so a replaced filter stops both filtering and refreshing.
 */
using System.Windows;
using System.Windows.Data;

namespace Cydevex.Extensions.WPF.AttachedBehaviors;

public static class CollectionViewSourceHelper
{
    /// <summary>
    /// Private slot holding the action that unhooks the current filter's two handlers; it is
    /// cleared once run so it is never invoked twice.
    /// </summary>
    private static readonly DependencyProperty FilterDetachProperty =
        DependencyProperty.RegisterAttached("FilterDetach", typeof(System.Action), typeof(CollectionViewSourceHelper),
            new PropertyMetadata(null));

    public static readonly DependencyProperty FilterProperty =
        DependencyProperty.RegisterAttached("Filter", typeof(ICollectionViewSourceFilter), typeof(CollectionViewSourceHelper),
            new PropertyMetadata(null, OnFilterChanged));

    public static void SetFilter(DependencyObject element, ICollectionViewSourceFilter value)
    {
        element.SetValue(FilterProperty, value);
    }

    public static ICollectionViewSourceFilter? GetFilter(DependencyObject element)
    {
        return (ICollectionViewSourceFilter?)element.GetValue(FilterProperty);
    }

    private static void OnFilterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Only takes effect on a CollectionViewSource; a null or differently typed new value only
        // detaches the previous filter.
        if (d is CollectionViewSource source)
        {
            (source.GetValue(FilterDetachProperty) as System.Action)?.Invoke();
            source.ClearValue(FilterDetachProperty);
        }

        if (d is CollectionViewSource target &&
            e.NewValue is ICollectionViewSourceFilter filter)
        {
            // Handlers are removed when the filter is replaced, so only the current filter is
            // consulted.
            FilterEventHandler filterHandler = (sender, filterEventArgs) => filterEventArgs.Accepted = filter.Filter(filterEventArgs.Item);
            target.Filter += filterHandler;

            void OnUpdated(object? sender, System.EventArgs eventArgs) => target.View.Refresh();
            filter.Updated += OnUpdated;

            // The closure keeps references to both the source and the filter until it runs, which
            // happens when Filter is next changed.
            target.SetValue(FilterDetachProperty, (System.Action)(() =>
            {
                target.Filter -= filterHandler;
                filter.Updated -= OnUpdated;
            }));
        }
    }
}
