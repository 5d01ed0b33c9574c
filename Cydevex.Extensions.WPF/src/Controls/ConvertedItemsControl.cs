using System.Windows.Controls;

namespace Cydevex.Extensions.WPF.Controls;

/// <summary>
/// 変換済みの項目一覧を表示する ItemsControl
/// </summary>
public class ConvertedItemsControl : ItemsControl
{
}
