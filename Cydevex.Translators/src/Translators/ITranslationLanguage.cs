using Cydevex.Extensions.Languages;

namespace Cydevex.Translators;

/// <summary>
/// 翻訳に使用できる言語
/// </summary>
public interface ITranslationLanguage
{
    /// <summary>
    /// 指定した言語に最も近い翻訳先言語を取得する。無い場合は null
    /// </summary>
    LanguageTag? GetTranslateLanguageTo(string? language);

    /// <summary>
    /// 翻訳サービスが対応する言語に合わせる。無い場合は null
    /// </summary>
    LanguageTag? FixToSupportedLanguage(LanguageTag language);
}
