/*
 * Code-behind for the main HitVoice settings view; its constructor only loads the XAML-defined
 * layout.
 */
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Voices.HitVoice.Setting;

/// <summary>
/// HitVoiceControl.xaml の相互作用ロジック
/// </summary>
public partial class HitVoiceControl : UserControl
{
    public HitVoiceControl()
    {
        InitializeComponent();
    }
}
