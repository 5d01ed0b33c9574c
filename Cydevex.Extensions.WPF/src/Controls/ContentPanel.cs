using System.Windows;
using System.Windows.Controls;

namespace Cydevex.Extensions.WPF.Controls;

/// <summary>
/// 見出し付きで内容を表示するパネル。HasFrame が false のときは枠を描きません。
/// </summary>
public class ContentPanel : GroupBox
{
    public static readonly DependencyProperty HasFrameProperty = DependencyProperty.Register(
        nameof(HasFrame), typeof(bool), typeof(ContentPanel), new PropertyMetadata(true, HasFrameChanged));

    public bool HasFrame
    {
        get => (bool)GetValue(HasFrameProperty);
        set => SetValue(HasFrameProperty, value);
    }

    private static void HasFrameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Without a frame the border is given no width; with one the theme's width applies again.
        if (e.NewValue is false)
            d.SetValue(BorderThicknessProperty, new Thickness(0));
        else
            d.ClearValue(BorderThicknessProperty);
    }
}
