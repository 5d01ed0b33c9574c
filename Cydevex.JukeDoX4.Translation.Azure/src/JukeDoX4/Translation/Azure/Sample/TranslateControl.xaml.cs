/*
 * Code-behind for the sample translate view; it only loads the XAML.
 */
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Translation.Azure.Sample;

/// <summary>
/// TranslateControl.xaml の相互作用ロジック
/// </summary>
public partial class TranslateControl : UserControl
{
	public TranslateControl()
	{
		InitializeComponent();
	}
}
