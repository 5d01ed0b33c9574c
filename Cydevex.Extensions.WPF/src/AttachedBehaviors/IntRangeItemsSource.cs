/*
 * Fills an ItemsControl with consecutive integers from Minimum up to but not including Maximum,
 * while the attached IsIntRange flag is true. A change to any of the three properties rebuilds the
 * array. Minimum or Maximum set before the flag are only stored, and are read once the flag
 * becomes true, so the order in which they are set does not matter.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Cydevex.Extensions.WPF.AttachedBehaviors;

public static class IntRangeItemsSource
{
    public static readonly DependencyProperty IsIntRangeProperty = DependencyProperty.RegisterAttached("IsIntRange", typeof(bool), typeof(IntRangeItemsSource),
                                                                                                        new PropertyMetadata(false, IsIntRangeChanged));

    private static void IsIntRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ItemsControl itemsControl)
        {
            // Only a change to true builds the list; setting the flag to false leaves the last
            // array in place.
            if (e.NewValue is true)
            {
                int minimum = GetMinimum(itemsControl);
                int maximum = GetMaximum(itemsControl);
                // Count is Maximum minus Minimum, clamped at 0. Example: Minimum 5 and Maximum 8
                // give Range(5, 3), which is 5, 6, 7. Maximum less than or equal to Minimum gives
                // an empty array. ToArray makes the source a fixed array rather than a lazy
                // sequence.
                itemsControl.ItemsSource = Enumerable.Range(minimum, Math.Max(0, maximum - minimum)).ToArray();
            }
        }
    }

    public static void SetIsIntRange(DependencyObject element, bool value)
    {
        element.SetValue(IsIntRangeProperty, value);
    }

    public static bool GetIsIntRange(DependencyObject element)
    {
        return (bool)element.GetValue(IsIntRangeProperty);
    }

    /// <summary>
    /// Defaults to 0, so with the default Maximum the list is 0 to 99.
    /// </summary>
    public static readonly DependencyProperty MinimumProperty = DependencyProperty.RegisterAttached("Minimum", typeof(int), typeof(IntRangeItemsSource),
                                                                                                    new PropertyMetadata(0, MinimumChanged));

    private static void MinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ItemsControl itemsControl)
        {
            // Values set while IsIntRange is false are kept but produce no list yet.
            if (GetIsIntRange(itemsControl))
            {
                int minimum = GetMinimum(itemsControl);
                int maximum = GetMaximum(itemsControl);
                itemsControl.ItemsSource = Enumerable.Range(minimum, Math.Max(0, maximum - minimum)).ToArray();
            }
        }
    }

    public static void SetMinimum(DependencyObject element, int value)
    {
        element.SetValue(MinimumProperty, value);
    }

    public static int GetMinimum(DependencyObject element)
    {
        return (int)element.GetValue(MinimumProperty);
    }

    /// <summary>
    /// Defaults to 100 and is exclusive, so 100 itself is never listed.
    /// </summary>
    public static readonly DependencyProperty MaximumProperty = DependencyProperty.RegisterAttached("Maximum", typeof(int), typeof(IntRangeItemsSource),
                                                                                                    new PropertyMetadata(100, MaximumChanged));

    private static void MaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ItemsControl itemsControl)
        {
            // The same rebuild as the Minimum callback, so either bound can move at any time.
            if (GetIsIntRange(itemsControl))
            {
                int minimum = GetMinimum(itemsControl);
                int maximum = GetMaximum(itemsControl);
                itemsControl.ItemsSource = Enumerable.Range(minimum, Math.Max(0, maximum - minimum)).ToArray();
            }
        }
    }

    public static void SetMaximum(DependencyObject element, int value)
    {
        element.SetValue(MaximumProperty, value);
    }

    public static int GetMaximum(DependencyObject element)
    {
        return (int)element.GetValue(MaximumProperty);
    }
}
