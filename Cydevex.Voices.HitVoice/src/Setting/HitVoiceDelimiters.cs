using Cydevex.Extensions.EnumeratedType;
namespace Cydevex.Voices.HitVoice.Setting;

/// <summary>
/// 自動的にポーズを挿入する文字を指定する。複数の記号をビット単位で組み合わせ可能
/// </summary>
[Flags]
public enum HitVoiceDelimiters
    {
    /// <summary>
    /// 句点(。)
    /// </summary>
    [EnumDisplayName("句点(。)")]
    句点 = 1,
    /// <summary>
    /// 読点(、)
    /// </summary>
    [EnumDisplayName("読点(、)")]
    読点 = 2,
    /// <summary>
    /// 疑問符(?)
    /// </summary>
    [EnumDisplayName("疑問符(?)")]
    疑問符 = 4,
    /// <summary>
    /// 感嘆符(!)
    /// </summary>
    [EnumDisplayName("感嘆符(!)")]
    感嘆符 = 8,
    /// <summary>
    /// カンマ(,)
    /// </summary>
    [EnumDisplayName("カンマ(,)")]
    カンマ = 16,
    /// <summary>
    /// ピリオド(.)
    /// </summary>
    [EnumDisplayName("ピリオド(.)")]
    ピリオド = 32,
    /// <summary>
    /// 改行
    /// </summary>
    [EnumDisplayName("改行")]
    改行 = 64,
    /// <summary>
    /// 連続改行
    /// </summary>
    [EnumDisplayName("連続改行")]
    連続改行 = 128,
    }
