using System.Windows;
using System.Windows.Controls;

namespace Cydevex.Extensions.WPF.ToolBar;

/// <summary>
/// ToolBarボタン用テンプレート セレクタ
/// </summary>
public sealed class ToolBarSourceTemplateSelector : DataTemplateSelector
{
    /// <summary>
    /// ボタンテンプレート
    /// </summary>
    public DataTemplate ButtonTemplate { get; set; } = new();

    /// <summary>
    /// スプリッターテンプレート
    /// </summary>
    public DataTemplate SplitterTemplate { get; set; } = new();

    /// <summary>
    /// デフォルトテンプレート
    /// </summary>
    public DataTemplate DefaultTemplate { get; set; } = new();

    /// <summary>
    /// テンプレート選択
    /// </summary>
    public override DataTemplate? SelectTemplate(object item, DependencyObject container) => item switch
    {
        ToolBarButtonSource => ButtonTemplate,
        ToolBarSplitterSource => SplitterTemplate,
        _ => DefaultTemplate
    };
}
