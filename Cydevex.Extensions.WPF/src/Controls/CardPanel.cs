using System.Windows.Controls;

namespace Cydevex.Extensions.WPF.Controls;

/// <summary>
/// 見出し付きの枠で内容を囲むパネル
/// </summary>
public class CardPanel : GroupBox
{
}
