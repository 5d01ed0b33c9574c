/*
 * WPF user control code-behind; its visual content is defined in markup.
 */
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Recording.Setting;

public partial class RecordingSettingView : UserControl
{
	public RecordingSettingView()
	{
		// Builds the markup-defined elements, so it must run before any are used.
		this.InitializeComponent();
	}
}
