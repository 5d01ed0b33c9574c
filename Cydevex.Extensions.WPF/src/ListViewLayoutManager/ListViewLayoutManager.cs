/*
 * Attached properties that turn a per-ListView layout watcher on and off. Setting Enabled to true
 * on a ListView creates a ListViewLayoutManagerWatcher and stores it in the Manager attached
 * property. Setting Enabled to false disposes the stored watcher and clears that property. The
 * change handler compares against the stored watcher, so each ListView holds at most one watcher,
 * and it ignores targets that are not ListViews.
 */
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Extensions.Logging;

using Cydevex.Extensions.Logging;

namespace Cydevex.Extensions.WPF.ListViewLayoutManager;

/// <summary>
/// リストビューのレイアウト マネージャーを提供します。
/// </summary>
public static class ListViewLayoutManager
{
    /// <summary>
    /// レイアウトが有効かどうかを表す一意の識別子を初期化します。
    /// </summary>
    public static readonly DependencyProperty EnabledProperty =
        DependencyProperty.RegisterAttached(nameof(EnabledProperty).Replace("Property", ""), typeof(bool), typeof(ListViewLayoutManager), new FrameworkPropertyMetadata(OnLayoutManagerEnabledChanged));

    /// <summary>
    /// レイアウト マネージャーを表す一意の識別子を初期化します。
    /// </summary>
    public static readonly DependencyProperty ManagerProperty =
        DependencyProperty.RegisterAttached(nameof(ManagerProperty).Replace("Property", ""), typeof(ListViewLayoutManagerWatcher), typeof(ListViewLayoutManager), new PropertyMetadata(null));

    /// <summary>
    /// レイアウトが有効かどうかを設定します。
    /// </summary>
    public static void SetEnabled(DependencyObject dependencyObject, bool enabled)
    {
        dependencyObject.SetValue(EnabledProperty, enabled);
    }

    /// <summary>
    /// レイアウトが有効かどうかを取得します。
    /// </summary>
    public static bool GetEnabled(DependencyObject dependencyObject)
    {
        // The cast cannot fail on an unset value, because the property is registered as bool and
        // its default is false.
        return (bool)dependencyObject.GetValue(EnabledProperty);
    }

    /// <summary>
    /// レイアウト マネージャーを設定します。
    /// </summary>
    public static void SetManager(DependencyObject element, ListViewLayoutManagerWatcher? value)
    {
        element.SetValue(ManagerProperty, value);
    }

    /// <summary>
    /// レイアウトマネージャーを取得します。
    /// </summary>
    public static ListViewLayoutManagerWatcher? GetManager(DependencyObject element)
    {
        // Returns null when no watcher has been stored, since the property's default is null.
        return element.GetValue(ManagerProperty) as ListViewLayoutManagerWatcher;
    }

    /// <summary>
    /// レイアウトが有効かどうかの値が変更されたときの動作を定義します。
    /// </summary>
    /// <param name="dependencyObject">イベントの発生源。</param>
    /// <param name="e">変更される依存関係プロパティに関するデータを取得します。</param>
    private static void OnLayoutManagerEnabledChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
    {
        // Only ListView targets react; on other elements the Enabled value is stored but nothing
        // happens.
        if (dependencyObject is ListView lv)
        {
            var enabled = (bool)e.NewValue;
            var manager = GetManager(lv);
            if (enabled)
            {
                // Returns early so that enabling twice does not replace and orphan an existing
                // watcher.
                if (manager is not null)
                {
                    //既に設定されている
                    return;
                }
            }
            else
            {
                // Disabling with no watcher stored does nothing, which also covers setting false
                // before ever enabling.
                if (manager is null)
                {
                    //既に解除されている
                    return;
                }
            }

            if (enabled)
            {
                var watcher = new ListViewLayoutManagerWatcher(lv);
                SetManager(lv, watcher);
            }
            else
            {
                // Manager is non-null here because the null case returned above; it is disposed
                // before the property is cleared so it is not dropped undisposed.
                manager!.Dispose();
                SetManager(lv, null);
            }
        }
    }

    /// <summary>
    /// 本クラス向けのロガーを初期化します。
    /// </summary>
    [IgnoreDataMember] private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(ListViewLayoutManager));
}
