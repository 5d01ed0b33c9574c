using Cydevex.Extensions.EnumeratedType;
namespace Cydevex.Voices.HitVoice.Setting;
/// <summary>
/// 数字の読み上げ方式を指定する
/// </summary>
public enum HitVoiceReadNum
    {
    /// <summary>
    /// 自動
    /// </summary>
    [EnumDisplayName("自動")]
    Auto = 0,
    /// <summary>
    /// 123 → ひゃくにじゅうさん
    /// </summary>
    [EnumDisplayName("123 → ひゃくにじゅうさん")]
    KetaYomi = 1,
    /// <summary>
    /// 123 → いち に さん
    /// </summary>
    [EnumDisplayName("123 → いち に さん")]
    BouYomi = 2,
    }
