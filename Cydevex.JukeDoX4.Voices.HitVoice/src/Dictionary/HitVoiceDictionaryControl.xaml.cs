/*
 * Code-behind that only loads this control's XAML-defined content.
 */
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Voices.HitVoice.Dictionary
{
	public partial class HitVoiceDictionaryControl : UserControl
	{
		public HitVoiceDictionaryControl()
		{
			InitializeComponent();
		}
	}
}
