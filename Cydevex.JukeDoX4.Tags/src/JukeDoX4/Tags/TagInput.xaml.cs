/*
 * Code-behind for the tag input control; its constructor only loads the control's XAML through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

using Cydevex.Extensions.WPF;

namespace Cydevex.JukeDoX4.Tags;

/// <summary>
/// タグ入力を表すユーザーコントロールを表します。
/// </summary>
public partial class TagInput : UserControl {
	/// <summary>
	/// インスタンスを作成します。
	/// </summary>
	public TagInput() {
#pragma warning disable CA1416 // プラットフォームの互換性を検証
		InitializeComponent();
#pragma warning restore CA1416 // プラットフォームの互換性を検証
	}
}
