/*
 * Shows the playback toolbar, binding its XAML to the view model passed in once
 * InitializeComponent has built the visual tree.
 */
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Playback.Transport;

/// <summary>
/// PlaybackToolBar.xaml の相互作用ロジック
/// </summary>
public partial class PlaybackToolBar : UserControl
{
    /// <summary>
    /// 領域に置かれるときにコンテナーから作られ、再生操作のビューモデルを受け取ります。
    /// </summary>
    public PlaybackToolBar(PlaybackToolBarViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
