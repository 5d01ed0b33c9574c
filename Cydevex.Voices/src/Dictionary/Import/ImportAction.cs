using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.Voices.Dictionary.Import;

/// <summary>
/// 辞書のインポート時の操作
/// </summary>
public enum ImportAction
{
    /// <summary>
    /// 上書きする
    /// </summary>
    [EnumDisplayName("既存の項目があれば上書き。なければ新規登録")] Upsert,

    /// <summary>
    /// 安全にインポートする
    /// </summary>
    [EnumDisplayName("既存の項目があれば名前を変えて新規登録。なければ新規登録")] Safe,

    /// <summary>
    /// インポートしない
    /// </summary>
    [EnumDisplayName("なにもしない")] None
}
