/*
 * Runs an attached command whenever a Slider's value changes, passing the new value as the
 * parameter. Setting a command subscribes one ValueChanged handler and clearing it to null
 * unsubscribes. Other element types can store the value but get no handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Cydevex.Extensions.WPF.AttachedBehaviors;

public static class SliderCommand
{
    public static readonly DependencyProperty OnValueChangedProperty =
        DependencyProperty.RegisterAttached("OnValueChanged", typeof(ICommand), typeof(SliderCommand),
            new PropertyMetadata(null, PropertyChangedCallback));

    private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // A single ValueChanged handler is kept per slider; it reads the current command when it runs.
        if (d is Slider s)
        {
            // Removing first keeps repeated sets from subscribing twice; a null value leaves the
            // handler removed.
            s.ValueChanged -= OnSliderValueChanged;
            if (e.NewValue is ICommand)
                s.ValueChanged += OnSliderValueChanged;
        }
    }

    private static void OnSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> args)
    {
        if (sender is Slider s && GetOnValueChanged(s) is ICommand command && command.CanExecute(args.NewValue))
            command.Execute(args.NewValue);
    }

    public static void SetOnValueChanged(DependencyObject element, ICommand value)
    {
        element.SetValue(OnValueChangedProperty, value);
    }

    public static ICommand GetOnValueChanged(DependencyObject element)
    {
        // Returns null when no command is set, since the default is null.
        return (ICommand)element.GetValue(OnValueChangedProperty);
    }
}
