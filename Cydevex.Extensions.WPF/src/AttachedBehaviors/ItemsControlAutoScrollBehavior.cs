/*
 * Keeps an ItemsControl scrolled to its bottom while the attached AutoScroll flag is true. On each
 * change to the control's Items collection, it finds the first ScrollViewer in the control's
 * visual tree and scrolls it down. The handler is kept in a private attached property so the same
 * instance can be unsubscribed when the flag turns false.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Cydevex.Extensions.WPF.AttachedBehaviors;

public static class ItemsControlAutoScrollBehavior
{
    public static readonly DependencyProperty AutoScrollProperty = DependencyProperty.RegisterAttached("AutoScroll", typeof(bool), typeof(ItemsControlAutoScrollBehavior), new PropertyMetadata(false, AutoScrollChanged));

    /// <summary>
    /// Private per-control storage for the subscribed handler; it is null when no handler is
    /// attached.
    /// </summary>
    private static readonly DependencyProperty ScrollHandlerProperty = DependencyProperty.RegisterAttached("ScrollHandler", typeof(NotifyCollectionChangedEventHandler), typeof(ItemsControlAutoScrollBehavior), new PropertyMetadata(null));

    private static void AutoScrollChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ItemsControl itemsControl)
        {
            // The local function captures this itemsControl, so each control gets its own handler
            // instance.
            void Scroll(object sender, NotifyCollectionChangedEventArgs args)
            {
                ToBottom(itemsControl);
            }

            // Dependency property callbacks run only when the value actually changes, so a true
            // that is set twice does not subscribe twice.
            if (e.NewValue is true)
            {
                if (itemsControl.Items is INotifyCollectionChanged items)
                {
                    var handler = new NotifyCollectionChangedEventHandler(Scroll);
                    itemsControl.SetValue(ScrollHandlerProperty, handler);
                    items.CollectionChanged += handler;
                }
            }

            // Only a change from true to false unsubscribes, using the stored handler, and then
            // clears the storage.
            if (e.OldValue is true)
            {
                if (e.NewValue is false)
                {
                    if (itemsControl.Items is INotifyCollectionChanged items)
                    {
                        if (itemsControl.GetValue(ScrollHandlerProperty) is NotifyCollectionChangedEventHandler handler)
                        {
                            items.CollectionChanged -= handler;
                            itemsControl.ClearValue(ScrollHandlerProperty);
                        }
                    }
                }
            }
        }
    }

    public static void SetAutoScroll(DependencyObject element, bool value)
    {
        element.SetValue(AutoScrollProperty, value);
    }

    public static bool GetAutoScroll(DependencyObject element)
    {
        return (bool)element.GetValue(AutoScrollProperty);
    }

    private static void ToBottom(ItemsControl itemsControl)
    {
        // Any exception while searching or scrolling is swallowed, so it never reaches the code
        // that changed the collection.
        try
        {
            // The visual tree is searched again on every collection change.
            if (GetDescendantByType<ScrollViewer>(itemsControl) is { } viewer)
            {
                viewer.ScrollToBottom();
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Depth-first search that returns the first element whose exact runtime type is T, visiting
    /// children in index order. It returns null when none is found or the element is null.
    /// </summary>
    private static T? GetDescendantByType<T>(Visual? element) where T : class
    {
        if (element == null)
        {
            return null;
        }

        // The comparison is exact, so a subclass of T does not match here; the search goes on into
        // its children.
        if (element.GetType() == typeof(T))
        {
            return element as T;
        }

        T? foundElement = null;
        if (element is FrameworkElement frameworkElement)
        {
            // Applying the template first makes sure templated children exist before they are
            // counted.
            frameworkElement.ApplyTemplate();
        }

        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
        {
            var visual = VisualTreeHelper.GetChild(element, i) as Visual;
            foundElement = GetDescendantByType<T>(visual);
            if (foundElement != null)
            {
                break;
            }
        }

        return foundElement;
    }
}
