/*
 * Declares Rows and Columns as attached integer properties that both default to 0. No change
 * callback is registered, so setting them only stores the values on the element. Nothing in this
 * class acts on them.
 */
using System.Windows;

namespace Cydevex.Extensions.WPF.AttachedBehaviors;

public static class UniformTabControl
{
    public static readonly DependencyProperty RowsProperty =
        DependencyProperty.RegisterAttached("Rows", typeof(int), typeof(UniformTabControl),
            new PropertyMetadata(0));

    public static readonly DependencyProperty ColumnsProperty =
        DependencyProperty.RegisterAttached("Columns", typeof(int), typeof(UniformTabControl),
            new PropertyMetadata(0));

    public static void SetRows(DependencyObject element, int value)
    {
        element.SetValue(RowsProperty, value);
    }

    public static int GetRows(DependencyObject element)
    {
        return (int)element.GetValue(RowsProperty);
    }

    public static void SetColumns(DependencyObject element, int value)
    {
        element.SetValue(ColumnsProperty, value);
    }

    public static int GetColumns(DependencyObject element)
    {
        return (int)element.GetValue(ColumnsProperty);
    }
}
