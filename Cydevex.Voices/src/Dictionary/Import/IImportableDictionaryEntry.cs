using System.Collections.Generic;

namespace Cydevex.Voices.Dictionary.Import;

/// <summary>
/// 辞書項目のインポート機能
/// </summary>
public interface IImportableDictionaryEntry
{
    /// <summary>
    /// 中間辞書に変換する
    /// </summary>
    IReadOnlyDictionary<string, string> ToIntermediate();
}
