namespace Cydevex.JukeDoX.Playback;

/// <summary>
/// 再生履歴ダイアログを表します。
/// </summary>
public interface IPlayHistoryDialog
{
    void ShowDialog();
}
