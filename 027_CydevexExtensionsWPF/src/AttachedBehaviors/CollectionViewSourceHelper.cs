using System.Windows;
using System.Windows.Data;

namespace Cydevex.Extensions.WPF.AttachedBehaviors;

public static class CollectionViewSourceHelper
{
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
        // Only takes effect on a CollectionViewSource; a null or differently typed new value does
        // nothing.
        if (d is CollectionViewSource source &&
            e.NewValue is ICollectionViewSourceFilter filter)
        {
            // Handlers are added each time a filter is assigned and never removed, so a replaced
            // filter keeps being consulted alongside the new one.
            source.Filter += (sender, filterEventArgs) => filterEventArgs.Accepted = filter.Filter(filterEventArgs.Item);

            // The filter signals a change in its criteria; refreshing the view runs the Filter
            // handler again for every item.
            filter.Updated += (sender, eventArgs) => source.View.Refresh();
        }
    }
}
