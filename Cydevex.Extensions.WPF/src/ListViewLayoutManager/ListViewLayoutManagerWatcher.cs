using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Cydevex.Extensions.WPF.Views;

namespace Cydevex.Extensions.WPF.ListViewLayoutManager;

/// <summary>
/// リストビューの固定幅列を監視します。
/// </summary>
/// <remarks>
/// On Loaded every fixed column gets its fixed width, and pressing the header gripper of a fixed
/// column does nothing, so it can be neither dragged nor auto-sized by a double-click.
/// </remarks>
public sealed class ListViewLayoutManagerWatcher : IDisposable
{
    private readonly ListView _listView;

    /// <summary>
    /// 監視を開始します。
    /// </summary>
    /// <param name="listView">対象のリストビュー。</param>
    public ListViewLayoutManagerWatcher(ListView listView)
    {
        _listView = listView;
        _listView.Loaded += ListViewOnLoaded;
        _listView.PreviewMouseLeftButtonDown += ListViewOnPreviewMouseLeftButtonDown;

        if (_listView.IsLoaded)
        {
            ApplyFixedWidths();
        }
    }

    /// <summary>
    /// 監視を終了します。
    /// </summary>
    public void Dispose()
    {
        _listView.Loaded -= ListViewOnLoaded;
        _listView.PreviewMouseLeftButtonDown -= ListViewOnPreviewMouseLeftButtonDown;
    }

    private void ListViewOnLoaded(object sender, RoutedEventArgs e)
    {
        ApplyFixedWidths();
    }

    private void ApplyFixedWidths()
    {
        if (_listView.View is not GridView gridView)
        {
            return;
        }

        foreach (var column in gridView.Columns)
        {
            if (FixedColumn.GetFixedWidth(column) is { } width)
            {
                column.Width = width;
            }
        }
    }

    private void ListViewOnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (e.OriginalSource is not System.Windows.Media.Visual source)
        {
            return;
        }

        // Only the gripper thumb inside a column header resizes the column.
        if (source.FindVisualAncestor<Thumb>() is { } thumb &&
            thumb.FindVisualAncestor<GridViewColumnHeader>() is { Column: { } column } &&
            FixedColumn.IsFixedColumn(column))
        {
            e.Handled = true;
        }
    }
}
