namespace Cydevex.Voices;

/// <summary>
/// 音声エンジンの種類
/// </summary>
public enum VoiceKind
{
    Hit,

    /// <summary>
    /// Hit の別名
    /// </summary>
    HitVoice = Hit,

    Sapi,

    Windows,
}
