// Stand-in for the package GongSolutions.Wpf.DragDrop (not served here): its visual-tree lookup.
using System.Windows;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop.Utilities;

public static class VisualTreeExtensions
{
    /// <summary>
    /// Depth-first search of the visual children for the first element of type T.
    /// </summary>
    public static T? GetVisualDescendent<T>(this DependencyObject? d) where T : DependencyObject
    {
        if (d is null)
            return null;

        var count = VisualTreeHelper.GetChildrenCount(d);
        for (var i = 0; i < count; i++)
        {
            var child = VisualTreeHelper.GetChild(d, i);
            if (child is T found)
                return found;
            if (child.GetVisualDescendent<T>() is { } descendent)
                return descendent;
        }

        return null;
    }
}
