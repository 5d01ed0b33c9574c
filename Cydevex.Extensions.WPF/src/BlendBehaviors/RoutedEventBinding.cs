/*
 * Runs the bound Command whenever the chosen RoutedEvent is raised on the associated element,
 * passing the event args as the parameter. The handler is created when the behavior attaches or
 * when Command changes. It is removed on detach or when Command becomes null. Its delegate and
 * event are kept in two fields so removal targets exactly what was added.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Input;

namespace Cydevex.Extensions.WPF.BlendBehaviors;

public sealed class RoutedEventBinding: Behavior<FrameworkElement>
{
    public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(RoutedEventBinding),
        new PropertyMetadata(null, PropertyChangedCallback));

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    /// <summary>
    /// Read at event time; when true, the event is marked handled after the handler runs, even if
    /// CanExecute returned false.
    /// </summary>
    public bool        SetHandled   { get; set; } = true;
    /// <summary>
    /// A plain property, so changing it does not move an existing subscription until Command
    /// changes or the behavior reattaches.
    /// </summary>
    public RoutedEvent RoutedEvent { get; set; }

    private RoutedEventHandler _handler;
    /// <summary>
    /// Remembers which event the current handler was added to, so removal still works after
    /// RoutedEvent has been changed.
    /// </summary>
    private RoutedEvent        _handlerEvent;

    protected override void OnAttached()
    {
        base.OnAttached();
        if (Command != null)
        {
            SetHandler(Command);
        }
    }

    protected override void OnDetaching()
    {
        RemoveCurrentHandler();
        base.OnDetaching();
    }

    private void RemoveCurrentHandler()
    {
        // Without an associated element there is nothing to remove, but both fields are reset
        // anyway.
        if (_handler != null && AssociatedObject != null)
        {
            AssociatedObject.RemoveHandler(_handlerEvent, _handler);
        }
        _handler      = null;
        _handlerEvent = null;
    }

    /// <summary>
    /// Before attachment, SetHandler does nothing because AssociatedObject is null; OnAttached
    /// subscribes later.
    /// </summary>
    private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is RoutedEventBinding bind)
        {
            if (e.NewValue is ICommand com)
            {
                bind.SetHandler(com);
            }
            else
            {
                bind.RemoveCurrentHandler();
            }
        }
    }

    /// <summary>
    /// Runs when Command changes to a non-null command or the behavior attaches; RoutedEvent must already be set by
    /// then, or nothing is subscribed.
    /// </summary>
    private void SetHandler(ICommand command)
    {
        RemoveCurrentHandler();
        if (RoutedEvent != null && AssociatedObject != null)
        {
            _handlerEvent = RoutedEvent;
            // The lambda captures the command argument, and a later Command change replaces the
            // whole handler.
            _handler = new RoutedEventHandler((sender, args) =>
                {
                    if (command.CanExecute(args))
                    {
                        command.Execute(args);
                    }

                    if (SetHandled)
                    {
                        args.Handled = true;
                    }
                });
            // Passing true for handledEventsToo makes the handler run even when an earlier handler
            // has already marked the event handled.
            AssociatedObject.AddHandler(RoutedEvent, _handler, true);
        }
    }
}
