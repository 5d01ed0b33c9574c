using Cydevex.Extensions.EnumeratedType;
namespace Cydevex.Voices.HitVoice.Setting;

/// <summary>
/// アルファベットを読み上げ方式を指定する
/// </summary>
public enum HitVoiceReadAlpha
    {
    /// <summary>
    /// 自動判定
    /// </summary>
    [EnumDisplayName("自動判定")]
    Auto = 0,
    /// <summary>
    /// 未知語アルファベット
    /// </summary>
    [EnumDisplayName("未知語アルファベット")]
    Unknown,
    /// <summary>
    /// 全アルファベット
    /// </summary>
    [EnumDisplayName("全アルファベット")]
    All,
    }
