using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Playback.Setting;

/// <summary>
/// PlaybackTableSettingView.xaml の相互作用ロジック
/// </summary>
public partial class PlaybackTableSettingView : UserControl
{
    /// <summary>
    /// InitializeComponent loads the XAML and must run before named elements are used. The table
    /// choices live in the reading-aloud settings view model, so that view model is received here.
    /// </summary>
    public PlaybackTableSettingView(PlaybackSettingViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
