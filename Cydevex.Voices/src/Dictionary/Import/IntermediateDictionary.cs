/*
 * Key names and readers for the string-to-string map that importable entries produce through
 * ToIntermediate. Each getter looks up one fixed key and returns null when that key is absent, so
 * callers must handle missing fields.
 */
using System.Collections.Generic;

namespace Cydevex.Voices.Dictionary.Import;

/// <summary>
/// インポート/エクスポート用の中間辞書
/// </summary>
public static class IntermediateDictionary
{
    public const string WordKey = "Word";
    public const string ReadingKey = "Reading";
    public const string KindKey = "Kind";
    public const string OptionKey = "Option";
    public const string LanguageKey = "Language";
    /// <summary>
    /// The stored key is the text Sym, so a map that uses Symbol as its key is not found by
    /// GetSymbol.
    /// </summary>
    public const string SymbolKey = "Sym";
    public const string EngineKey = "Engine";
    public const string NarratorKey = "Narrator";

    /// <summary>
    /// 見出し語を取得
    /// </summary>
    /// <param name="d"></param>
    /// <returns></returns>
    public static string? GetWord(this IReadOnlyDictionary<string, string> d) => d.TryGetValue(WordKey);

    /// <summary>
    /// 読み方を取得
    /// </summary>
    /// <param name="d"></param>
    /// <returns></returns>
    public static string? GetReading(this IReadOnlyDictionary<string, string> d) => d.TryGetValue(ReadingKey);

    /// <summary>
    /// 種類
    /// </summary>
    /// <param name="d"></param>
    /// <returns></returns>
    public static string? GetKind(this IReadOnlyDictionary<string, string> d) => d.TryGetValue(KindKey);

    /// <summary>
    /// 項目オプション
    /// </summary>
    /// <param name="d"></param>
    /// <returns></returns>
    public static string? GetOption(this IReadOnlyDictionary<string, string> d) => d.TryGetValue(OptionKey);

    /// <summary>
    /// 言語
    /// </summary>
    /// <param name="d"></param>
    /// <returns></returns>
    public static string? GetLanguage(this IReadOnlyDictionary<string, string> d) => d.TryGetValue(LanguageKey);

    /// <summary>
    /// Same lookup-or-null pattern as the getters above, for the Sym, Engine and Narrator keys.
    /// </summary>
    public static string? GetSymbol(this IReadOnlyDictionary<string, string> d) => d.TryGetValue(SymbolKey);

    public static string? GetEngine(this IReadOnlyDictionary<string, string> d) => d.TryGetValue(EngineKey);

    public static string? GetNarrator(this IReadOnlyDictionary<string, string> d) => d.TryGetValue(NarratorKey);
        
    /// <summary>
    /// 存在しない場合にnullを返す
    /// </summary>
    /// <param name="d"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    public static string? TryGetValue(this IReadOnlyDictionary<string, string> d, string key)
    {
        // This two-argument call binds to the dictionary's own TryGetValue with an out parameter,
        // not to this extension, so there is no recursion. Example: for a map that holds only
        // Word, GetWord returns its value and GetReading returns null.
        if (d.TryGetValue(key, out string? v))
        {
            return v;
        }
        return null;
    }        
}
