using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Playback.PositionSaving;

/// <summary>
/// PlayHistory.xaml の相互作用ロジック
/// </summary>
public partial class PlayHistory : UserControl
{
    /// <summary>
    /// 再生履歴の一時保存されたプロシージャーを表示するユーザーコントロールを初期化します。
    /// </summary>
    public PlayHistory()
    {
        // This loads the markup; elements are usable only after it runs.
        InitializeComponent();
    }
}
