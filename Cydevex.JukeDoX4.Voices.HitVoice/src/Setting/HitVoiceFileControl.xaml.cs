/*
 * Code-behind for the view bound to HitVoiceFileControlViewModel; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Voices.HitVoice.Setting;

public partial class HitVoiceFileControl : UserControl
{
    public HitVoiceFileControl()
    {
        InitializeComponent();
    }
}
