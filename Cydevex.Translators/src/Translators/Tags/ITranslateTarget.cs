/*
 * Defines what a translation target exposes: a display value, an identifier value and a target
 * language.
 */
using Cydevex.Extensions.Languages;

namespace Cydevex.Translators.Tags;

/// <summary>
/// 翻訳する際に辞書サービスなどから参照するための識別子などを参照するのに使用します。
/// </summary>
public interface ITranslateTarget
{
    string      DisplayValue { get; }
    string      IdValue { get; }
    LanguageTag TranslateToLanguage { get; }
}
