/*
 * Declares three attached properties for a group box header: border thickness, corner radius and
 * background. None of them has a change callback, so they only store values. They take effect only
 * where a style or template binds to them.
 */
using System.Windows;
using System.Windows.Media;

namespace Cydevex.Extensions.WPF.AttachedBehaviors;

public static class GroupBox
{
   /// <summary>
   /// Defaults to a zero Thickness on all four sides.
   /// </summary>
   public static readonly DependencyProperty HeaderBorderThicknessProperty = DependencyProperty.RegisterAttached("HeaderBorderThickness", typeof(Thickness), typeof(GroupBox), new PropertyMetadata(new Thickness()));

    public static void SetHeaderBorderThickness(DependencyObject element, Thickness value)
    {
        element.SetValue(HeaderBorderThicknessProperty, value);
    }

    public static Thickness GetHeaderBorderThickness(DependencyObject element)
    {
        return (Thickness)element.GetValue(HeaderBorderThicknessProperty);
    }

    /// <summary>
    /// Typed as int with a default of 0, so values set from code must be ints. A double such as 4.0
    /// fails the property's type check.
    /// </summary>
    public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.RegisterAttached("CornerRadius", typeof(int), typeof(GroupBox), new PropertyMetadata(0));

    public static void SetCornerRadius(DependencyObject element, int value)
    {
        element.SetValue(CornerRadiusProperty, value);
    }

    public static int GetCornerRadius(DependencyObject element)
    {
        return (int)element.GetValue(CornerRadiusProperty);
    }

    /// <summary>
    /// Defaults to null, which means no header brush.
    /// </summary>
    public static readonly DependencyProperty HeaderBackgroundProperty = DependencyProperty.RegisterAttached("HeaderBackground", typeof(Brush), typeof(GroupBox), new PropertyMetadata(null));

    public static void SetHeaderBackground(DependencyObject element, Brush value)
    {
        element.SetValue(HeaderBackgroundProperty, value);
    }

    public static Brush GetHeaderBackground(DependencyObject element)
    {
        return (Brush)element.GetValue(HeaderBackgroundProperty);
    }
}
