/*
 * Tracks a ListBox's most recently toggled item as a bindable dependency property. When attached,
 * it listens on the ListBox for the Selected and Unselected routed events that bubble up from its
 * items, and writes the originating item's DataContext into LatestSelectedItem. Detaching removes
 * the same handlers.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace Cydevex.Extensions.WPF.BlendBehaviors
{
    /// <summary>
    ///     Blend Behavior for exposing the latest selected item of ListBox through a Dependency Property.
    /// </summary>
    public sealed class ListBoxLatestSelectedItem  : Behavior<ListBox>
    {
        
        /// <summary>
        ///     Dependency Property for notifying the latest selected item of ListBox.
        /// </summary>
        public static readonly DependencyProperty LatestSelectedItemProperty =
            DependencyProperty.Register(nameof(LatestSelectedItem), typeof(object),
                typeof(ListBoxLatestSelectedItem),
                new FrameworkPropertyMetadata(null)
            );
        
        /// <summary>
        ///     Latest Selected Item is accessed via LatestSelectedItemProperty Dependency Property.
        /// </summary>
        public object LatestSelectedItem
        {
            get => GetValue(LatestSelectedItemProperty);
            set { }
        }
        

        /// <inheritdoc />
        protected override void OnAttached()
        {
            base.OnAttached();
            // Passing true subscribes even to events that other handlers have already marked
            // handled, so item selection changes are still seen.
            AssociatedObject.AddHandler(ListBoxItem.SelectedEvent, new RoutedEventHandler(RoutedEventHandler), true);
            AssociatedObject.AddHandler(ListBoxItem.UnselectedEvent, new RoutedEventHandler(RoutedEventHandler), true);
        }
        /// <inheritdoc />
        protected override void OnDetaching()
        {
            AssociatedObject.SelectionChanged -= AssociatedObjectOnSelectionChanged;
            // A fresh delegate still removes the earlier one, because delegates compare equal by
            // target and method.
            AssociatedObject.RemoveHandler(ListBoxItem.SelectedEvent, new RoutedEventHandler(RoutedEventHandler));
            AssociatedObject.RemoveHandler(ListBoxItem.UnselectedEvent, new RoutedEventHandler(RoutedEventHandler));
            base.OnDetaching();
        }

        
        
        private void RoutedEventHandler(object sender, RoutedEventArgs e)
        {
            // Unselected events also reach this handler. So selecting item A and then deselecting
            // item B leaves B's DataContext as the value.
            if (e.OriginalSource is ListBoxItem item) SetValue(LatestSelectedItemProperty, item.DataContext);
        }

        private void AssociatedObjectOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ListBox && e.AddedItems.Count > 0) SetValue(LatestSelectedItemProperty, e.AddedItems[0]);
        }
    }
}
