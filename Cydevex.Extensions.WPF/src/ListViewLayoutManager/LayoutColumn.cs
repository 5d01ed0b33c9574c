using System;
using System.Windows;
using System.Windows.Controls;

namespace Cydevex.Extensions.WPF.ListViewLayoutManager;

/// <summary>
/// レイアウト列を表します。
/// </summary>
public abstract class LayoutColumn
{
    /// <summary>
    /// 指定した依存関係プロパティが値を持つかどうかを返します。
    /// </summary>
    /// <param name="column">対象の列。</param>
    /// <param name="dp">依存関係プロパティ。</param>
    /// <returns>依存関係プロパティが値を持つかどうか。</returns>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="column"/> is <see langword="null"/>.
    /// </exception>
    protected static bool HasPropertyValue(GridViewColumn column, DependencyProperty dp)
    {
        if (column == null)
        {
            throw new ArgumentNullException(nameof(column));
        }
        // ReadLocalValue ignores styles and defaults. A locally set binding comes back as an
        // expression object.
        var v = column.ReadLocalValue(dp);
        // UnsetValue means no local value was ever set.
        if (DependencyProperty.UnsetValue.Equals(v))
        {
            return false;
        }
        // This rejects expression objects and values of another type. A bound width therefore
        // counts as having no value.
        if (v.GetType() != dp.PropertyType)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 指定した依存関係プロパティの列の幅を返します。<paramref name="dp"/>が値を持たないとき、null を返します。
    /// </summary>
    /// <exception cref="ArgumentNullException"> <paramref name="column"/> is <see langword="null"/>. </exception>
    protected static double? GetColumnWidth(GridViewColumn column, DependencyProperty dp)
    {
        if (column == null)
        {
            throw new ArgumentNullException(nameof(column));
        }
        var v = column.ReadLocalValue(dp);
        if (DependencyProperty.UnsetValue.Equals(v))
        {
            return null;
        }
        if (v.GetType() != dp.PropertyType)
        {
            return null;
        }

        // v is already a boxed double here, so this only unboxes it, e.g. 120.0 gives 120.
        return Convert.ToDouble(v);
    }
}
