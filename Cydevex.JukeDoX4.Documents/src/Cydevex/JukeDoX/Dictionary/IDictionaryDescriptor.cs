using System.Collections.Generic;
using Cydevex.Voices.Dictionary.Import;

namespace Cydevex.JukeDoX.Dictionary;

/// <summary>
/// 辞書を表します。
/// </summary>
public interface IDictionaryDescriptor
{
    /// <summary>
    /// 辞書の名前を取得します。
    /// </summary>
    string Name { get; }

    /// <summary>
    /// 辞書の並び順、種類、説明、画面の名前を取得します。
    /// </summary>
    int Priority { get; }

    DictionaryType DictionaryType { get; }

    string Description { get; }

    string NavigateName { get; }

    /// <summary>
    /// 項目を辞書に取り込むダイアログを表示します。
    /// </summary>
    void ShowImportDialog(IReadOnlyList<IImportableDictionaryEntry> entries);
}
