/*
 * Code-behind for a WPF user control whose constructor only loads its XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Playback.Setting;

/// <summary>
/// PlaybackSettingView.xaml の相互作用ロジック
/// </summary>
public partial class PlaybackSettingView : UserControl
{
    public PlaybackSettingView()
    {
        InitializeComponent();
    }
}
