/*
 * Binds ICommand objects to a Control's PreviewMouseDown, PreviewMouseUp, MouseDown, MouseUp and
 * MouseDoubleClick events through attached properties. Setting a command property runs its change
 * callback, which subscribes a local Handler to the matching event. That Handler looks up the
 * command on the sender each time the event fires. The two preview commands receive the
 * MouseButtonEventArgs itself as their parameter, while the MouseDown, MouseUp and double-click
 * commands receive the value of their companion parameter property. The parameter properties have
 * no callback, so they can be set before or after the command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Cydevex.Extensions.WPF.AttachedBehaviors;

/// <summary>
/// マウスイベント関連
/// </summary>
public static class MouseEventHelper
{
    /// <summary>
    /// The registered name is the field name minus "Property", e.g.
    /// PreviewMouseDownCommandProperty registers as PreviewMouseDownCommand. Renaming a field
    /// therefore renames the XAML attribute, and the accessors must follow.
    /// </summary>
    public static readonly DependencyProperty PreviewMouseDownCommandProperty
        = DependencyProperty.RegisterAttached(nameof(PreviewMouseDownCommandProperty).Replace("Property", ""),
            typeof(ICommand),
            typeof(MouseEventHelper),
            new PropertyMetadata(null, PreviewMouseDownCommandChanged));

    /// <summary>
    /// Registered as PreviewMouseUpCommand; no parameter property goes with it because its handler
    /// passes the event arguments instead.
    /// </summary>
    public static readonly DependencyProperty PreviewMouseUpCommandProperty
        = DependencyProperty.RegisterAttached(nameof(PreviewMouseUpCommandProperty).Replace("Property", ""),
            typeof(ICommand),
            typeof(MouseEventHelper),
            new PropertyMetadata(null, PreviewMouseUpCommandChanged));

    /// <summary>
    /// Registered as MouseDownCommand; its handler takes the command parameter from
    /// MouseDownCommandParameter.
    /// </summary>
    public static readonly DependencyProperty MouseDownCommandProperty
        = DependencyProperty.RegisterAttached(nameof(MouseDownCommandProperty).Replace("Property", ""),
            typeof(ICommand),
            typeof(MouseEventHelper),
            new PropertyMetadata(null, MouseDownCommandChanged));

    /// <summary>
    /// Plain value store with no change callback; the MouseDown handler reads it at event time, and
    /// it is null when unset.
    /// </summary>
    public static readonly DependencyProperty MouseDownCommandParameterProperty
        = DependencyProperty.RegisterAttached(nameof(MouseDownCommandParameterProperty).Replace("Property", ""),
            typeof(object),
            typeof(MouseEventHelper),
            new PropertyMetadata(null));

    /// <summary>
    /// Registered as MouseUpCommand; its handler takes the command parameter from
    /// MouseUpCommandParamter.
    /// </summary>
    public static readonly DependencyProperty MouseUpCommandProperty
        = DependencyProperty.RegisterAttached(nameof(MouseUpCommandProperty).Replace("Property", ""),
            typeof(ICommand),
            typeof(MouseEventHelper),
            new PropertyMetadata(null, MouseUpCommandChanged));

    /// <summary>
    /// Registered under the name MouseUpCommandParamter, which matches its accessors; the MouseUp
    /// handler reads it when the event fires.
    /// </summary>
    public static readonly DependencyProperty MouseUpCommandParamterProperty
        = DependencyProperty.RegisterAttached(nameof(MouseUpCommandParamterProperty).Replace("Property", ""),
            typeof(object),
            typeof(MouseEventHelper),
            new PropertyMetadata(null));

    /// <summary>
    /// Its change callback is PropertyChangedCallback, which subscribes to MouseDoubleClick, an
    /// event that Control defines.
    /// </summary>
    public static readonly DependencyProperty DoubleClickCommandProperty
        = DependencyProperty.RegisterAttached(nameof(DoubleClickCommandProperty).Replace("Property", ""),
            typeof(ICommand),
            typeof(MouseEventHelper),
            new PropertyMetadata(null, PropertyChangedCallback));

    /// <summary>
    /// Read by the double-click handler at event time; with no callback, changing it subscribes
    /// nothing.
    /// </summary>
    public static readonly DependencyProperty DoubleClickCommandParameterProperty
        = DependencyProperty.RegisterAttached(nameof(DoubleClickCommandParameterProperty).Replace("Property", ""),
            typeof(object),
            typeof(MouseEventHelper),
            new PropertyMetadata(null));

    public static void SetPreviewMouseUpCommand(DependencyObject element, ICommand value)
    {
        element.SetValue(PreviewMouseUpCommandProperty, value);
    }

    public static ICommand GetPreviewMouseUpCommand(DependencyObject element)
    {
        return (ICommand)element.GetValue(PreviewMouseUpCommandProperty);
    }

    public static void SetPreviewMouseDownCommand(DependencyObject element, ICommand value)
    {
        element.SetValue(PreviewMouseDownCommandProperty, value);
    }

    public static ICommand GetPreviewMouseDownCommand(DependencyObject element)
    {
        return (ICommand)element.GetValue(PreviewMouseDownCommandProperty);
    }

    public static void SetMouseUpCommand(DependencyObject element, ICommand value)
    {
        element.SetValue(MouseUpCommandProperty, value);
    }

    public static void SetMouseUpCommandParamter(DependencyObject element, object value)
    {
        element.SetValue(MouseUpCommandParamterProperty, value);
    }

    public static object? GetMouseUpCommandParamter(DependencyObject element)
    {
        return element.GetValue(MouseUpCommandParamterProperty);
    }

    public static void SetMouseDownCommand(DependencyObject element, ICommand value)
    {
        element.SetValue(MouseDownCommandProperty, value);
    }

    public static void SetMouseDownCommandParameter(DependencyObject element, object value)
    {
        element.SetValue(MouseDownCommandParameterProperty, value);
    }

    public static object? GetMouseDownCommandParameter(DependencyObject element)
    {
        return element.GetValue(MouseDownCommandParameterProperty);
    }
    public static ICommand GetMouseDownCommand(DependencyObject element)
    {
        return (ICommand)element.GetValue(MouseDownCommandProperty);
    }

    public static ICommand GetMouseUpCommand(DependencyObject element)
    {
        return (ICommand)element.GetValue(MouseUpCommandProperty);
    }

    public static void SetDoubleClickCommandParameter(DependencyObject element, object value)
    {
        element.SetValue(DoubleClickCommandParameterProperty, value);
    }

    public static object? GetDoubleClickCommandParameter(DependencyObject element)
    {
        return element.GetValue(DoubleClickCommandParameterProperty);
    }

    public static void SetDoubleClickCommand(DependencyObject element, ICommand value)
    {
        element.SetValue(DoubleClickCommandProperty, value);
    }

    public static ICommand GetDoubleClickCommand(DependencyObject element)
    {
        return (ICommand)element.GetValue(DoubleClickCommandProperty);
    }

    /// <summary>
    /// Runs on every value change, including a change back to null; in that case the handler stays
    /// attached and simply finds no command.
    /// </summary>
    private static void PreviewMouseDownCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is Control control)
        {
            // Unsubscribing first keeps repeated value changes from stacking handlers when the two
            // delegates compare equal; Handler uses only its arguments and static members.
            control.PreviewMouseDown -= Handler;
            control.PreviewMouseDown += Handler;
        }

        // The command is read from the sender when the event fires, so a command set later is used
        // without resubscribing. CanExecute and Execute both receive the MouseButtonEventArgs,
        // which lets the command inspect the event or set Handled.
        void Handler(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            if (sender is DependencyObject dependencyObject)
            {
                var command = GetPreviewMouseDownCommand(dependencyObject);

                if (command != null && command.CanExecute(mouseButtonEventArgs))
                {
                    command.Execute(mouseButtonEventArgs);
                }
            }
        }
    }

    /// <summary>
    /// Same pattern as the PreviewMouseDown callback, applied to PreviewMouseUp.
    /// </summary>
    private static void PreviewMouseUpCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is Control control)
        {
            control.PreviewMouseUp -= Handler;
            control.PreviewMouseUp += Handler;
        }

        // Looks up PreviewMouseUpCommand on the sender and passes it the event arguments.
        void Handler(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            if (sender is DependencyObject dependencyObject)
            {
                var command = GetPreviewMouseUpCommand(dependencyObject);

                if (command != null && command.CanExecute(mouseButtonEventArgs))
                {
                    command.Execute(mouseButtonEventArgs);
                }
            }
        }
    }

    /// <summary>
    /// Same subscription pattern, applied to the bubbling MouseDown event.
    /// </summary>
    private static void MouseDownCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is Control control)
        {
            control.MouseDown -= Handler;
            control.MouseDown += Handler;
        }

        void Handler(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            if (sender is DependencyObject dependencyObject)
            {
                // The null check comes before the parameter lookup. The parameter is whatever
                // MouseDownCommandParameter holds at that moment, null by default, and the same
                // value goes to both CanExecute and Execute.
                var command = GetMouseDownCommand(dependencyObject);
                if (command != null)
                {
                    var commandParamter = GetMouseDownCommandParameter(dependencyObject);

                    if (command.CanExecute(commandParamter))
                    {
                        command.Execute(commandParamter);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same subscription pattern, applied to the bubbling MouseUp event.
    /// </summary>
    private static void MouseUpCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is Control control)
        {
            control.MouseUp -= Handler;
            control.MouseUp += Handler;
        }

        void Handler(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            if (sender is DependencyObject dependencyObject)
            {
                var command = GetMouseUpCommand(dependencyObject);
                if (command != null)
                {
                    // Reads MouseUpCommandParamter at event time; the event arguments are not
                    // passed on.
                    var commandParamter = GetMouseUpCommandParamter(dependencyObject);

                    if (command.CanExecute(commandParamter))
                    {
                        command.Execute(commandParamter);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Change callback for DoubleClickCommand; it follows the same unsubscribe-then-subscribe
    /// pattern on MouseDoubleClick.
    /// </summary>
    private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is Control control)
        {
            control.MouseDoubleClick -= Handler;
            control.MouseDoubleClick += Handler;
        }

        void Handler(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            if (sender is DependencyObject dependencyObject)
            {
                var command = GetDoubleClickCommand(dependencyObject);
                if (command != null)
                {
                    // Takes its parameter from DoubleClickCommandParameter as it stands when the
                    // double click arrives.
                    var commandParamter = GetDoubleClickCommandParameter(dependencyObject);

                    if (command.CanExecute(commandParamter))
                    {
                        command.Execute(commandParamter);
                    }
                }
            }
        }
    }
}
