/*
 * Keeps a TextBox scrolled to its end. Turning the attached flag on subscribes a static
 * TextChanged handler that calls ScrollToEnd after each text change, and turning it off
 * unsubscribes that handler.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cydevex.Extensions.WPF.AttachedBehaviors;

public static class TextBoxAutoScroll
{
    public static readonly DependencyProperty EnableAutoScrollProperty =
        DependencyProperty.RegisterAttached("EnableAutoScroll", typeof(bool), typeof(TextBoxAutoScroll),
            new FrameworkPropertyMetadata(false, EnableAutoScrollChanged));

    public static void SetEnableAutoScroll(DependencyObject element, bool value)
    {
        element.SetValue(EnableAutoScrollProperty, value);
    }

    public static bool GetEnableAutoScroll(DependencyObject element)
    {
        return (bool)element.GetValue(EnableAutoScrollProperty);
    }

    private static void EnableAutoScrollChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Other element types store the value but get no behaviour.
        if (d is TextBox textBox)
        {
            // The callback fires only on a real change, so a false-to-true switch adds a single
            // subscription.
            if (e.NewValue is true) textBox.TextChanged += TextBoxOnTextChanged;

            if (e.NewValue is false) textBox.TextChanged -= TextBoxOnTextChanged;
        }
    }

    private static void TextBoxOnTextChanged(object sender, TextChangedEventArgs e)
    {
        if (sender is TextBox textBox)
            textBox.Dispatcher.Invoke(() =>
            {
                textBox.ScrollToEnd();
            });
    }
}
