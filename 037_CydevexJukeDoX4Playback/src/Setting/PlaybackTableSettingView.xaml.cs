using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Playback.Setting;

/// <summary>
/// PlaybackTableSettingView.xaml の相互作用ロジック
/// </summary>
public partial class PlaybackTableSettingView : UserControl
{
    /// <summary>
    /// InitializeComponent loads the XAML and must run before named elements are used.
    /// </summary>
    public PlaybackTableSettingView()
    {
        InitializeComponent();
    }
}
