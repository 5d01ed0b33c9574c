using Reactive.Bindings;

namespace Cydevex.JukeDoX.Dictionary;

/// <summary>
/// 辞書の一覧と辞書画面を表します。
/// </summary>
public interface IDictionaryService
{
    /// <summary>
    /// 登録されている辞書を取得します。
    /// </summary>
    IReadOnlyReactiveProperty<IDictionaryDescriptor[]> DictionaryDescriptors { get; }

    /// <summary>
    /// 単語と読みを指定して辞書画面を表示します。
    /// </summary>
    void ShowDictionary(string? word, string? reading, IDictionaryDescriptor? descriptor);

    /// <summary>
    /// 種類を指定して辞書画面を表示します。
    /// </summary>
    void ShowDictionary(DictionaryType dictionaryType);
}
