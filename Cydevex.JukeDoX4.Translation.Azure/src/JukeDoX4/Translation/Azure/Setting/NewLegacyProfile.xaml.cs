/*
 * Code-behind for the new legacy profile view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Translation.Azure.Setting;

/// <summary>
/// NewLegacyProfile.xaml の相互作用ロジック
/// </summary>
public partial class NewLegacyProfile : UserControl
{
	public NewLegacyProfile()
	{
		InitializeComponent();
	}
}
