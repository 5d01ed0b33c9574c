using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.Voices.Dictionary.Import;

/// <summary>
/// 外部辞書のサポートフラグ
/// </summary>
public enum ImportSupportFlag
{
    /// <summary>
    /// インポート可能
    /// </summary>
    [EnumDisplayName("無変換")] AsIs,

    /// <summary>
    /// 変換すればインポート可能
    /// </summary>
    [EnumDisplayName("変換済み")] Converted,

    /// <summary>
    /// インポートできない
    /// </summary>
    [EnumDisplayName("インポート不可")] Unsupported
}
