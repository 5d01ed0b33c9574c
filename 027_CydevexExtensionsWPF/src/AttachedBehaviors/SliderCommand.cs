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
        // Every new command adds another ValueChanged handler and none is ever removed; the
        // closure keeps the command it was created with.
        if (d is Slider s)
            if (e.NewValue is ICommand command)
                s.ValueChanged +=
                    (_, args) => { if (command.CanExecute(args.NewValue)) command.Execute(args.NewValue); };
    }

    public static void SetOnValueChanged(DependencyObject element, ICommand value)
    {
        element.SetValue(OnValueChangedProperty, value);
    }

    public static ICommand GetOnValueChanged(DependencyObject element)
    {
        return (ICommand)element.GetValue(OnValueChangedProperty);
    }
}
