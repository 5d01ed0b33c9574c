/*
 * Binds a command to any Selector's selection changes through an attached property. Setting a
 * command subscribes one shared static handler to SelectionChanged, and clearing it unsubscribes
 * that handler. On each event the handler reads the command back from the selector and executes it
 * with SelectedValue when CanExecute allows.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Cydevex.Extensions.WPF.AttachedBehaviors;

public static class SelectorHelper
{
    public static readonly DependencyProperty SelectionChangedProperty =
        DependencyProperty.RegisterAttached("SelectionChanged", typeof(ICommand), typeof(SelectorHelper),
            new FrameworkPropertyMetadata(null, SelectionChangedPropertyChanged));

    public static void SetSelectionChanged(DependencyObject element, ICommand value)
    {
        // Non-Selector elements are ignored, so the value is never stored on them through this
        // setter.
        if (element is Selector) element.SetValue(SelectionChangedProperty, value);
    }

    public static ICommand? GetSelectionChanged(DependencyObject element)
    {
        return element.GetValue(SelectionChangedProperty) as ICommand;
    }

    private static void SelectionChangedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is Selector selector)
        {
            // A command attaches the handler and null detaches it; removal before adding keeps
            // repeated sets from subscribing twice.
            if (e.NewValue is ICommand)
                Attach(selector);
            else
                Detach(selector);
        }
    }

    private static void Attach(Selector selector)
    {
        selector.SelectionChanged -= SelectorOnSelectionChanged;
        selector.SelectionChanged += SelectorOnSelectionChanged;
    }

    private static void Detach(Selector selector)
    {
        selector.SelectionChanged -= SelectorOnSelectionChanged;
    }

    /// <summary>
    /// The command is read at event time, so replacing it takes effect without resubscribing;
    /// SelectedValue is null when nothing is selected.
    /// </summary>
    private static void SelectorOnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (sender is Selector selector)
        {
            var command = GetSelectionChanged(selector);
            if (command == null) return;

            var parm = selector.SelectedValue;
            if (command.CanExecute(parm))
                command.Execute(parm);
        }
    }
}
