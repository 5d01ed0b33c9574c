using Cydevex.Extensions.Languages;

namespace Cydevex.Translators;

/// <summary>
/// 翻訳機能
/// </summary>
public interface ITranslator
{
    /// <summary>
    /// 非同期で翻訳を実施する。翻訳できなかった場合は空文字列を返す。
    /// </summary>
    /// <param name="text">翻訳対象のテキスト</param>
    /// <param name="translateTo">翻訳言語</param>
    /// <param name="translateFrom">翻訳元言語.nullの場合は自動的に判別する.</param>
    /// <param name="cancellationToken">中断操作</param>
    ValueTask<string> Translate(string text, LanguageTag translateTo, LanguageTag? translateFrom = null, CancellationToken cancellationToken = default);
}
