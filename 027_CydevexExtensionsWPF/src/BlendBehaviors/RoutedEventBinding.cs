using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Input;

namespace Cydevex.Extensions.WPF.BlendBehaviors;

/// <summary>
/// Runs Command whenever RoutedEvent is raised on the attached element, passing the event args as
/// the command parameter.
/// </summary>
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
    /// When true, the event is marked handled after the command runs, so later handlers that ignore
    /// handled events do not see it.
    /// </summary>
    public bool        SetHandled   { get; set; } = true;
    public RoutedEvent RoutedEvent { get; set; }

    private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is RoutedEventBinding bind)
        {
            if (e.NewValue is ICommand com)
            {
                bind.SetHandler(com);
            }
        }
    }

    /// <summary>
    /// Runs only when Command changes to a non-null command; RoutedEvent must already be set by
    /// then, or nothing is subscribed.
    /// </summary>
    private void SetHandler(ICommand command)
    {
        if (RoutedEvent != null)
        {
            // The final true (handledEventsToo) makes the handler fire even when an earlier
            // handler already marked the event handled.
            AssociatedObject.AddHandler(RoutedEvent, new RoutedEventHandler((sender, args) =>
                {
                    if (command.CanExecute(args))
                    {
                        command.Execute(args);
                    }

                    if (SetHandled)
                    {
                        args.Handled = true;
                    }
                }),
                true);
        }
    }
}
