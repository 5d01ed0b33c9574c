/*
 * Declares three string attached properties that hold texts for a slider: bottom-left,
 * bottom-right and value. None has a change callback, so they only store values, which take effect
 * only where a style or template binds to them.
 */
using System.Windows;

namespace Cydevex.Extensions.WPF.AttachedBehaviors;

public static class RichSlider
{
    /// <summary>
    /// Defaults to null, meaning no text is set.
    /// </summary>
    public static readonly DependencyProperty BottomLeftTextProperty = DependencyProperty.RegisterAttached("BottomLeftText", typeof(string), typeof(RichSlider), new PropertyMetadata(null));

    public static void SetBottomLeftText(DependencyObject element, string value)
    {
        element.SetValue(BottomLeftTextProperty, value);
    }

    public static string GetBottomLeftText(DependencyObject element)
    {
        return (string)element.GetValue(BottomLeftTextProperty);
    }

    /// <summary>
    /// Defaults to null, like the other texts.
    /// </summary>
    public static readonly DependencyProperty BottomRightTextProperty = DependencyProperty.RegisterAttached("BottomRightText", typeof(string), typeof(RichSlider), new PropertyMetadata(null));

    public static void SetBottomRightText(DependencyObject element, string value)
    {
        element.SetValue(BottomRightTextProperty, value);
    }

    public static string GetBottomRightText(DependencyObject element)
    {
        return (string)element.GetValue(BottomRightTextProperty);
    }

    /// <summary>
    /// Defaults to null; any string value is stored as is.
    /// </summary>
    public static readonly DependencyProperty ValueTextProperty = DependencyProperty.RegisterAttached("ValueText", typeof(string), typeof(RichSlider), new PropertyMetadata(null));

    public static void SetValueText(DependencyObject element, string value)
    {
        element.SetValue(ValueTextProperty, value);
    }

    public static string GetValueText(DependencyObject element)
    {
        return (string)element.GetValue(ValueTextProperty);
    }

}
