/*
 * When the attached EnableApplicationCommand flag becomes true on a ListBox, the ListBox gets a
 * SelectAll command binding and a Ctrl+A key binding.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Cydevex.Extensions.WPF.AttachedBehaviors;

public sealed class ListCommandHelper
{
    public static readonly DependencyProperty EnableApplicationCommandProperty = DependencyProperty.RegisterAttached("EnableApplicationCommand", typeof(bool), typeof(ListCommandHelper), new PropertyMetadata(false, PropertyChangedCallback));

    public static void SetEnableApplicationCommand(DependencyObject element, bool value)
    {
        element.SetValue(EnableApplicationCommandProperty, value);
    }

    public static bool GetEnableApplicationCommand(DependencyObject element)
    {
        return (bool)element.GetValue(EnableApplicationCommandProperty);
    }

    private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ListBox listBox)
        {
            // Bindings are added each time the flag changes to true; nothing here removes them
            // when it becomes false.
            if (e.NewValue is true)
            {
                listBox.CommandBindings.Add(new CommandBinding(ApplicationCommands.SelectAll, SelectAll, CanSelectAll));
                listBox.InputBindings.Add(new KeyBinding(ApplicationCommands.SelectAll, new KeyGesture(Key.A, ModifierKeys.Control)));
            }
        }
    }
    
    private static void CanSelectAll(object sender, CanExecuteRoutedEventArgs e)
    {
        // SelectAll is always allowed, and marking the query handled stops it from going further
        // up the tree.
        e.CanExecute = true;
        e.Handled    = true;
    }
    private static void SelectAll (object sender, ExecutedRoutedEventArgs e)
    {
        // The sender is the element that owns the command binding, the ListBox.
        if (sender is ListBox listBox)
        {
            listBox.SelectAll();
            e.Handled = true;
        }
    }
}
