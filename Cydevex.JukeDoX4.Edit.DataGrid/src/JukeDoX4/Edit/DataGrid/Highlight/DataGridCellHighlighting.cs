/*
 * Defines an attached boolean flag, false by default, that marks a grid cell as highlighted. The
 * highlight behavior sets it to true on chosen cells and back to false on reset or detach, so cell
 * styles can trigger on it.
 */
using System.Windows;

namespace Cydevex.JukeDoX4.Edit.DataGrid.Highlight;

public static class DataGridCellHighlighting
{
    public static readonly DependencyProperty IsHighlightingProperty = DependencyProperty.RegisterAttached(
        name: "IsHighlighting",
        propertyType: typeof(bool),
        ownerType: typeof(DataGridCellHighlighting),
        defaultMetadata: new PropertyMetadata(defaultValue: false)
    );

    public static void SetIsHighlighting(DependencyObject element, bool value)
    {
        element.SetValue(dp: IsHighlightingProperty, value: value);
    }

    public static bool GetIsHighlighting(DependencyObject element)
    {
        return (bool)element.GetValue(dp: IsHighlightingProperty);
    }
}
