/*
 * Code-behind for the HitVoice detail settings view; it only loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Voices.HitVoice.Setting;

/// <summary>
/// HitVoiceDetailControl.xaml の相互作用ロジック
/// </summary>
public partial class HitVoiceDetailControl : UserControl
{
    public HitVoiceDetailControl()
    {
        InitializeComponent();
    }
}
