/*
 * Adds an attached wheel mode that can be set on a ScrollViewer or on any FrameworkElement that
 * contains ScrollViewers. A change walks from the element down its visual tree. It waits for each
 * unloaded element's Loaded event, then applies the mode to each ScrollViewer it reaches. Applying
 * the mode sets the ScrollViewer's non-public HandlesMouseWheelScrolling flag through reflection,
 * either fixed to true or recomputed on every preview wheel event.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Cydevex.Extensions.WPF.AttachedBehaviors;

public static class ScrollViewerAttachment
{
    public static readonly DependencyProperty ScrollViewerWheelModeProperty =
        DependencyProperty.RegisterAttached("ScrollViewerWheelMode", typeof(ScrollViewerWheelMode),
            typeof(ScrollViewerAttachment),
            new PropertyMetadata(ScrollViewerWheelMode.Normal, PropertyChangedCallback));

    /// <summary>
    /// Looked up once at type initialization; if the property is absent, the throw makes the type
    /// initializer fail and every member of this class unusable.
    /// </summary>
    private static readonly PropertyInfo HandlesMouseWheelScrollingPropInfo =
        typeof(ScrollViewer).GetProperty("HandlesMouseWheelScrolling", BindingFlags.Instance | BindingFlags.NonPublic)
        ?? throw new Exception();

    public static ScrollViewerWheelMode GetScrollViewerWheelMode(DependencyObject obj)
    {
        return (ScrollViewerWheelMode)obj.GetValue(ScrollViewerWheelModeProperty);
    }

    public static void SetScrollViewerWheelMode(DependencyObject obj, ScrollViewerWheelMode value)
    {
        obj.SetValue(ScrollViewerWheelModeProperty, value);
    }

    /// <summary>
    /// Runs only on an actual value change, so setting Normal on an element that never had another
    /// mode does nothing, while switching OnlyVisible back to Normal reaches DispatchEvent and
    /// restores the flag.
    /// </summary>
    private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is not ScrollViewerWheelMode mode) return;
        InitializeOrSetEvent(d, mode);
    }

    private static void InitializeOrSetEvent(DependencyObject d, ScrollViewerWheelMode mode)
    {
        // Non-FrameworkElements are skipped along with their descendants, and the walk stops at
        // each ScrollViewer without entering its content.
        if (d is FrameworkElement control)
            if (control.IsLoaded)
                Initialize(d, mode);
            else
                SetEvent(d, mode, control);
    }

    private static void Initialize(DependencyObject d, ScrollViewerWheelMode mode)
    {
        if (d is ScrollViewer sv)
        {
            DispatchEvent(sv, mode);
        }
        else
        {
            SetSubElements(d, mode);
        }
    }

    private static void SetEvent(DependencyObject d, ScrollViewerWheelMode mode, FrameworkElement control)
    {
        control.Loaded += OnLoaded;

        void OnLoaded(object sender, RoutedEventArgs _)
        {
            // Unsubscribes itself so a later Loaded, such as after re-adding the element, does not
            // reapply this captured mode.
            if (sender is FrameworkElement ctrl) ctrl.Loaded -= OnLoaded;

            Initialize(d, mode);
        }
    }

    private static void SetSubElements(DependencyObject d, ScrollViewerWheelMode mode)
    {
        foreach (var item in d.Children()) InitializeOrSetEvent(item, mode);
    }

    private static void DispatchEvent(ScrollViewer sv, ScrollViewerWheelMode mode)
    {
        if (mode == ScrollViewerWheelMode.Normal)
        {
            HandlesMouseWheelScrollingPropInfo.SetValue(sv, true);
            sv.PreviewMouseWheel -= PreviewMouseWheelHandler;
        }
        else
        {
            sv.PreviewMouseWheel -= PreviewMouseWheelHandler;
            if (mode == ScrollViewerWheelMode.OnlyVisible)
                sv.PreviewMouseWheel += PreviewMouseWheelHandler;
        }

        return;

        // The handler captures nothing, so every call yields an equal handler and the removal for
        // Normal mode matches a handler added before.
        static void PreviewMouseWheelHandler(object sender, MouseWheelEventArgs e)
        {
            if (sender is not ScrollViewer viewer) return;
            // Recomputed before the viewer's own wheel handling: with the vertical bar hidden or
            // collapsed the flag is false, and the viewer leaves the wheel event to its ancestors.
            HandlesMouseWheelScrollingPropInfo.SetValue(viewer,
                viewer.ComputedVerticalScrollBarVisibility == Visibility.Visible);
        }
    }

    private static IEnumerable<DependencyObject> Children(this DependencyObject parent)
    {
        var count = VisualTreeHelper.GetChildrenCount(parent);

        if (count == 0) yield break;

        for (var i = 0; i < count; i++)
        {
            var current = VisualTreeHelper.GetChild(parent, i);
            yield return current;
        }
    }
}
