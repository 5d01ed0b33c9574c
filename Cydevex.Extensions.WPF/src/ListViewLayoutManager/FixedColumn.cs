using System.Windows;
using System.Windows.Controls;

namespace Cydevex.Extensions.WPF.ListViewLayoutManager;

/// <summary>
/// 固定幅列を表します。
/// </summary>
public sealed class FixedColumn : LayoutColumn
{
    /// <summary>
    /// インスタンスの生成を禁止します。
    /// </summary>
    private FixedColumn()
    {
    }

    /// <summary>
    /// 列の幅を表す一意の識別子を初期化します。
    /// </summary>
    public static readonly DependencyProperty WidthProperty = DependencyProperty.RegisterAttached(nameof(WidthProperty).Replace("Property", ""), typeof(double), typeof(FixedColumn));

    /// <summary>
    /// 指定した列の幅を取得します。
    /// </summary>
    /// <param name="obj">列の幅を取得する依存関係オブジェクト。</param>
    /// <returns>指定した列の幅。</returns>
    public static double GetWidth(DependencyObject obj)
    {
        // The property is registered without metadata, so a column with no width set reads back
        // 0.0.
        return (double)obj.GetValue(WidthProperty);
    }

    /// <summary>
    /// 指定した列の幅を設定します。
    /// </summary>
    /// <param name="obj">列の幅を設定する依存関係オブジェクト。</param>
    /// <param name="width">指定した列の幅。</param>
    public static void SetWidth(DependencyObject obj, double width)
    {
        obj.SetValue(WidthProperty, width);
    }

    /// <summary>
    /// この引数の列が固定幅かどうかを取得します。
    /// </summary>
    /// <param name="column">対象の列。</param>
    /// <returns>固定幅かどうか。</returns>
    public static bool IsFixedColumn(GridViewColumn column)
    {
        // A null column gives false here instead of the ArgumentNullException that
        // HasPropertyValue would throw.
        if (column == null)
        {
            return false;
        }
        // Only a locally set double counts. Values from styles, defaults or bindings do not make a
        // column fixed.
        return HasPropertyValue(column, WidthProperty);
    }

    /// <summary>
    /// この引数の列の幅を取得します。
    /// </summary>
    /// <param name="column">対象の列。</param>
    /// <returns>列の幅。</returns>
    public static double? GetFixedWidth(GridViewColumn column)
    {
        // Returns null when no local double is set. A null column throws ArgumentNullException.
        return GetColumnWidth(column, WidthProperty);
    }

    /// <summary>
    /// この引数の列に幅を設定します。
    /// </summary>
    /// <param name="gridViewColumn">幅を設定する対象の列。</param>
    /// <param name="width">設定する幅。</param>
    /// <returns>幅を設定した列。</returns>
    public static GridViewColumn ApplyWidth(GridViewColumn gridViewColumn, double width)
    {
        SetWidth(gridViewColumn, width);
        // The same column is returned so the call can wrap a column expression, as in
        // ApplyWidth(new GridViewColumn(), 80).
        return gridViewColumn;
    }
}
