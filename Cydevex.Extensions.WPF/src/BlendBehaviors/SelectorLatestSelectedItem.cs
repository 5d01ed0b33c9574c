/*
 * Exposes, as a bindable property, the data context of the element a Selector most recently
 * selected or unselected. Handlers for both routed events are attached with handledEventsToo, so
 * events the selector has already handled still update it.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Cydevex.Extensions.WPF.BlendBehaviors;

public sealed class SelectorLatestSelectedItem : Behavior<Selector>
{
    public static readonly DependencyProperty LatestSelectedItemProperty =
        DependencyProperty.Register(nameof(LatestSelectedItem), typeof(object), typeof(SelectorLatestSelectedItem), new FrameworkPropertyMetadata(default(object)));

    public object? LatestSelectedItem
    {
        get
        {
            return GetValue(LatestSelectedItemProperty);
        }
        set
        {
            SetValue(LatestSelectedItemProperty, value);
        }
    }

    protected override void OnAttached()
    {
        base.OnAttached();

        AssociatedObject.AddHandler(Selector.SelectedEvent, new RoutedEventHandler(RoutedEventHandler), true);
        AssociatedObject.AddHandler(Selector.UnselectedEvent, new RoutedEventHandler(RoutedEventHandler), true);
    }

    protected override void OnDetaching()
    {
        // A new delegate over the same method and instance equals the one added, so the removal
        // succeeds.
        AssociatedObject.RemoveHandler(Selector.SelectedEvent, new RoutedEventHandler(RoutedEventHandler));
        AssociatedObject.RemoveHandler(Selector.UnselectedEvent, new RoutedEventHandler(RoutedEventHandler));

        base.OnDetaching();
    }

    private void RoutedEventHandler(object sender, RoutedEventArgs e)
    {
        if (e.OriginalSource is FrameworkElement element)
        {
            // An unselect also lands here, so the value can be an item that is no longer selected.
            SetValue(LatestSelectedItemProperty, element.DataContext);
        }
    }
}
