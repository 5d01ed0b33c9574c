using Cydevex.Extensions.EnumeratedType;
namespace Cydevex.Voices.HitVoice.Setting;
/// <summary>
/// 音声効果の適用を指定する。
/// </summary>
public enum HitVoiceEffect
    {
    /// <summary>
    /// なし
    /// </summary>
    [EnumDisplayName("なし")]
    None = 0,
    /// <summary>
    /// エコー
    /// </summary>
    [EnumDisplayName("エコー")]
    Echo = 1,
    /// <summary>
    /// ロボット
    /// </summary>
    [EnumDisplayName("ロボット")]
    Robot = 2,
    }
