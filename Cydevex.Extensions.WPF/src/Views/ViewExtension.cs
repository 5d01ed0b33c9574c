/*
 * Walks up from a DependencyObject, through either the visual tree or the logical tree. It returns
 * the first object of type T it meets, or null once the parent chain ends.
 */
using System.Windows;
using System.Windows.Media;

namespace Cydevex.Extensions.WPF.Views;

public static class ViewExtension
{
    /// <summary>
    /// ビジュアルツリーで上位のオブジェクトを返す
    /// </summary>
    public static T? FindVisualAncestor<T>(this DependencyObject depObj) where T : DependencyObject
    {
        // The walk starts at depObj itself, so a depObj that is already a T is returned as is, and
        // a null depObj returns null.
        for (var i = depObj; i != null; i = VisualTreeHelper.GetParent(i))
        {
            if (i is T ancestor)
            {
                return ancestor;
            }
        }

        return default;
    }

    /// <summary>
    /// 論理ツリーで上位のオブジェクトを返す。
    /// </summary>
    public static T? FindLogicalAncestor<T>(this DependencyObject depObj) where T : DependencyObject
    {
        for (var i = depObj; i != null; i = LogicalTreeHelper.GetParent(i))
        {
            if (i is T ancestor)
            {
                return ancestor;
            }
        }

        return default;
    }
}
