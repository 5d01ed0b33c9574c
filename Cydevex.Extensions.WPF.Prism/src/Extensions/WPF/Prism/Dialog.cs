/*
 * Declares an attached WindowStyle property of type Style, null by default, that any element can
 * carry; the setter and getter store and read it through the element's dependency property store.
 */
using System.Windows;

namespace Cydevex.Extensions.WPF.Prism;

/// <summary>
/// ダイアログの内容に付けて、ホストするウィンドウのスタイルを指定する添付プロパティ。
/// </summary>
public static class Dialog
{
    public static readonly DependencyProperty WindowStyleProperty = DependencyProperty.RegisterAttached("WindowStyle", typeof(Style), typeof(Dialog), new PropertyMetadata(null));

    public static void SetWindowStyle(DependencyObject element, Style? value)
    {
        element.SetValue(WindowStyleProperty, value);
    }

    public static Style? GetWindowStyle(DependencyObject element)
    {
        return (Style?)element.GetValue(WindowStyleProperty);
    }
}
