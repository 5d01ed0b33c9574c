namespace Cydevex.JukeDoX;

/// <summary>
/// 設定画面のグループを表します。
/// </summary>
public enum SettingViewGroup
{
    None,
    Playback,
    Player,
    Voice,
}
