/*
 * Provides four attached bool flags that, when true on a Control, mark its PreviewMouseDown,
 * PreviewMouseUp, MouseDown or MouseUp event as handled. Each flag's change callback subscribes a
 * local Handler to the matching event. That Handler reads the flag again from the sender every
 * time the event fires and copies the value into Handled. The outcome therefore depends on the
 * flag's value when the event arrives, not on the value the callback saw.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Cydevex.Extensions.WPF.AttachedBehaviors;

/// <summary>
/// MouseDown等のイベントをフィルターするクラス
/// </summary>
public static class MouseEventFilter
{
    /// <summary>
    /// The registered name is the field name with "Property" removed:
    /// FilterPreviewMouseDownEventProperty becomes FilterPreviewMouseDownEvent. It must equal the
    /// Get/Set accessor names for XAML to resolve the attribute.
    /// </summary>
    public static readonly DependencyProperty FilterPreviewMouseDownEventProperty
       = DependencyProperty.RegisterAttached(nameof(FilterPreviewMouseDownEventProperty).Replace("Property", ""),
           typeof(bool),
           typeof(MouseEventFilter),
           new PropertyMetadata(false, FilterPreviewMouseDownChanged));

    /// <summary>
    /// Registered as FilterPreviewMouseUpEvent; its change callback subscribes to PreviewMouseUp.
    /// </summary>
    public static readonly DependencyProperty FilterPreviewMouseUpEventProperty
        = DependencyProperty.RegisterAttached(nameof(FilterPreviewMouseUpEventProperty).Replace("Property", ""),
            typeof(bool),
            typeof(MouseEventFilter),
            new PropertyMetadata(false, FilterPreviewMouseUpChanged));

    /// <summary>
    /// Registered as FilterMouseDownEvent; its change callback subscribes to the bubbling MouseDown
    /// event.
    /// </summary>
    public static readonly DependencyProperty FilterMouseDownEventProperty
       = DependencyProperty.RegisterAttached(nameof(FilterMouseDownEventProperty).Replace("Property", ""),
           typeof(bool),
           typeof(MouseEventFilter),
           new PropertyMetadata(false, FilterMouseDownChanged));

    /// <summary>
    /// Registered as FilterMouseUpEvent; its change callback subscribes to the bubbling MouseUp
    /// event.
    /// </summary>
    public static readonly DependencyProperty FilterMouseUpEventProperty
        = DependencyProperty.RegisterAttached(nameof(FilterMouseUpEventProperty).Replace("Property", ""),
            typeof(bool),
            typeof(MouseEventFilter),
            new PropertyMetadata(false, FilterMouseUpChanged));

    public static void SetFilterMouseDownEvent(DependencyObject element, bool value)
    {
        element.SetValue(FilterMouseDownEventProperty, value);
    }

    public static bool GetFilterMouseDownEvent(DependencyObject element)
    {
        return (bool)element.GetValue(FilterMouseDownEventProperty);
    }

    public static void SetFilterMouseUpEvent(DependencyObject element, bool value)
    {
        element.SetValue(FilterMouseUpEventProperty, value);
    }

    public static bool GetFilterMouseUpEvent(DependencyObject element)
    {
        return (bool)element.GetValue(FilterMouseUpEventProperty);
    }

    public static void SetFilterPreviewMouseDownEvent(DependencyObject element, bool value)
    {
        element.SetValue(FilterPreviewMouseDownEventProperty, value);
    }

    public static bool GetFilterPreviewMouseDownEvent(DependencyObject element)
    {
        return (bool)element.GetValue(FilterPreviewMouseDownEventProperty);
    }

    public static void SetFilterPreviewMouseUpEvent(DependencyObject element, bool value)
    {
        element.SetValue(FilterPreviewMouseUpEventProperty, value);
    }

    public static bool GetFilterPreviewMouseUpEvent(DependencyObject element)
    {
        return (bool)element.GetValue(FilterPreviewMouseUpEventProperty);
    }

    /// <summary>
    /// Runs on every change of the flag, to true or to false; only Control targets get a
    /// subscription.
    /// </summary>
    private static void FilterPreviewMouseDownChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is Control control)
        {
            control.PreviewMouseDown += Handler;
        }

        // Reads the flag from the sender when the event arrives. True sets Handled, so later
        // handlers on the route that were not added with handledEventsToo are skipped; false
        // writes false into Handled.
        void Handler(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            if (sender is DependencyObject dependencyObject)
            {
                var state = GetFilterPreviewMouseDownEvent(dependencyObject);
                mouseButtonEventArgs.Handled = state;
            }
        }
    }

    /// <summary>
    /// Same pattern as the PreviewMouseDown callback, applied to PreviewMouseUp.
    /// </summary>
    private static void FilterPreviewMouseUpChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is Control control)
        {
            control.PreviewMouseUp += Handler;
        }

        // Copies the current FilterPreviewMouseUpEvent value of the sender into Handled.
        void Handler(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            if (sender is DependencyObject dependencyObject)
            {
                var state = GetFilterPreviewMouseUpEvent(dependencyObject);
                mouseButtonEventArgs.Handled = state;
            }
        }
    }

    /// <summary>
    /// Same pattern, applied to the bubbling MouseDown event.
    /// </summary>
    private static void FilterMouseDownChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is Control control)
        {
            control.MouseDown += Handler;
        }

        // Copies the current FilterMouseDownEvent value of the sender into Handled.
        void Handler(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            if (sender is DependencyObject dependencyObject)
            {
                var state = GetFilterMouseDownEvent(dependencyObject);
                mouseButtonEventArgs.Handled = state;
            }
        }
    }

    /// <summary>
    /// Same pattern, applied to the bubbling MouseUp event.
    /// </summary>
    private static void FilterMouseUpChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is Control control)
        {
            control.MouseUp += Handler;
        }

        // Copies the current FilterMouseUpEvent value of the sender into Handled.
        void Handler(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            if (sender is DependencyObject dependencyObject)
            {
                var state = GetFilterMouseUpEvent(dependencyObject);
                mouseButtonEventArgs.Handled = state;
            }
        }
    }
}
