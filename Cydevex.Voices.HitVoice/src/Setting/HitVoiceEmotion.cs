using Cydevex.Extensions.EnumeratedType;
namespace Cydevex.Voices.HitVoice.Setting;
/// <summary>
/// 感情を指定する
/// </summary>
public enum HitVoiceEmotion
    {
    /// <summary>
    /// 平静
    /// </summary>
    [EnumDisplayName("平静")]
    Normal = 0,
    /// <summary>
    /// 怒り
    /// </summary>
    [EnumDisplayName("怒り")]
    Anger = 1,
    /// <summary>
    /// 喜び
    /// </summary>
    [EnumDisplayName("喜び")]
    Joy = 2,
    /// <summary>
    /// 悲しみ
    /// </summary>
    [EnumDisplayName("悲しみ")]
    Sad = 3,
    }
