using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.Voices.Dictionary.Import;

/// <summary>
/// 既存の辞書のあるかどうかのフラグ
/// </summary>
public enum ImportExistFlag
{
    /// <summary>
    /// 同一項目が存在する
    /// </summary>
    [EnumDisplayName("同一項目あり")] SameEntryExists,

    /// <summary>
    /// 同一キーの項目が存在する
    /// </summary>
    [EnumDisplayName("同一キーあり")] SameKeyExists,

    /// <summary>
    /// 新規
    /// </summary>
    [EnumDisplayName("新規")] NotExists
}
