/*
 * Sets the ItemTemplate of an ItemsControl from an application resource whenever the attached
 * IsEnumContent flag is set to true. Setting the flag to false, or attaching it to any other
 * element type, changes nothing.
 */
using System.Windows;
using System.Windows.Controls;
using Application = System.Windows.Application;

namespace Cydevex.Extensions.WPF.AttachedBehaviors;

public static class EnumItemsControl
{
    public static readonly DependencyProperty IsEnumContentProperty = DependencyProperty.RegisterAttached("IsEnumContent", typeof(bool), typeof(EnumItemsControl),
                                                                                                           new PropertyMetadata(false, PropertyChangedCallback));

    public static void SetIsEnumContent(DependencyObject element, bool value)
    {
        element.SetValue(IsEnumContentProperty, value);
    }

    public static bool GetIsEnumContent(DependencyObject element)
    {
        return (bool)element.GetValue(IsEnumContentProperty);
    }

    private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ItemsControl itemsControl)
        {
            if (e.NewValue is bool b && b)
            {
                // The lookup uses the application-level resource key "EnumItemTemplate". When that
                // key is missing or does not hold a DataTemplate, the current ItemTemplate is
                // kept.
                if (Application.Current.TryFindResource("EnumItemTemplate") is DataTemplate dataTemplate)
                {
                    itemsControl.ItemTemplate = dataTemplate;
                }
            }
        }
    }
}
