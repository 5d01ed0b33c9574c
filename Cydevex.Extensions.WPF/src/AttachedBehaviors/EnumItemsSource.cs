/*
 * Fills an ItemsControl with every value of an enum type given through the attached EnumType
 * property. Null, non-enum types and non-ItemsControl targets are ignored, and ItemsSource is left
 * unchanged.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Cydevex.Extensions.WPF.AttachedBehaviors;

public static class EnumItemsSource
{
    public static readonly DependencyProperty EnumTypeProperty = DependencyProperty.RegisterAttached(
        "EnumType", typeof(Type), typeof(EnumItemsSource), new PropertyMetadata(null, PropertyChangedCallback));

    public static void SetEnumType(DependencyObject element, Type value)
    {
        element.SetValue(EnumTypeProperty, value);
    }

    public static Type GetEnumType(DependencyObject element)
    {
        return (Type)element.GetValue(EnumTypeProperty);
    }

    private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is Type type)
        {
            if (type.IsEnum)
            {
                if (d is ItemsControl itemsControl)
                {
                    // BeginInvoke queues the assignment on the element's dispatcher, so
                    // ItemsSource is set after the current property-change processing instead of
                    // inside it.
                    d.Dispatcher?.BeginInvoke(() => SetItemsSource(itemsControl, type));
                }
            }
        }
    }

    private static void SetItemsSource(ItemsControl itemsControl, Type type)
    {
        // Enum.GetValues returns an array of the enum's values, which becomes the list the control
        // shows.
        itemsControl.ItemsSource = Enum.GetValues(type);
    }
}
