/*
 * Holds one translation pair (source text, translated text, source language, target language) as a
 * data store item. Its key is only the source text and target language. Equals and GetHashCode
 * both compare the texts case-insensitively under the invariant culture and the language tags
 * exactly, so the two stay consistent. The string language properties map a blank string to
 * KnownLanguageTags.All and turn All back into an empty string, so the tags can round-trip through
 * text. ValidateImportingEntry checks the four values, logs the first failure, and returns a fresh
 * copy on success; IsValidate runs the same checks and discards that copy.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Text;
using Cydevex.SourceGenerators.Logging;
using ZLogger;

namespace Cydevex.Translators.Azure.Dictionary;

/// <summary>
/// Azureの翻訳エントリ
/// </summary>
[Logging("StaticLogger", "_logger")]
public sealed partial record AzureTranslationEntry : IDataStoreItem
{
    /// <summary>
    /// 既定のコンストラクタ
    /// </summary>
    public AzureTranslationEntry()
    {
        TranslateFrom = "";
        TranslateTo = "";
        // All marks the source language as unspecified; TranslateFromLanguageText shows it as an
        // empty string.
        TranslateFromLanguage = KnownLanguageTags.All;
        TranslateToLanguage = KnownLanguageTags.English;
    }

    /// <summary>
    /// 初期化コンストラクタ
    /// </summary>
    /// <param name="translateFrom">翻訳元テキスト</param>
    /// <param name="translateToLanguage">翻訳先言語</param>
    public AzureTranslationEntry(string translateFrom, LanguageTag translateToLanguage)
    {
        TranslateFrom = translateFrom;
        TranslateTo = "";
        // Only the target language is given here, so the source language stays unspecified as All.
        TranslateFromLanguage = KnownLanguageTags.All;
        TranslateToLanguage = translateToLanguage;
    }

    /// <summary>
    /// 初期化コンストラクタ
    /// </summary>
    /// <param name="translateFrom">翻訳元テキスト</param>
    /// <param name="translateTo">翻訳語テキスト</param>
    /// <param name="translateFromLanguage">翻訳元言語</param>
    /// <param name="translateToLanguage">翻訳先言語</param>
    public AzureTranslationEntry(string translateFrom, string translateTo,
        LanguageTag translateFromLanguage, LanguageTag translateToLanguage)
    {
        TranslateFrom = translateFrom;
        TranslateTo = translateTo;
        TranslateFromLanguage = translateFromLanguage;
        TranslateToLanguage = translateToLanguage;
    }

    /// <summary>
    /// 翻訳元テキスト
    /// </summary>
    public string TranslateFrom { get; init; }


    /// <summary>
    /// 翻訳語テキスト
    /// </summary>
    public string TranslateTo { get; init; }

    /// <summary>
    /// 翻訳元言語
    /// </summary>
    public LanguageTag TranslateFromLanguage { get; init; }

    /// <summary>
    /// 翻訳先言語
    /// </summary>
    public LanguageTag TranslateToLanguage { get; init; }

    /// <summary>
    /// 翻訳元言語表示名
    /// </summary>
    public string TranslateFromLanguageText
    {
        get => LanguageTagToString(TranslateFromLanguage);
        init => TranslateFromLanguage = StringToLanguageTag(value);
    }

    /// <summary>
    /// 翻訳先言語表示名
    /// </summary>
    public string TranslateToLanguageText
    {
        get => LanguageTagToString(TranslateToLanguage);
        init => TranslateToLanguage = StringToLanguageTag(value);
    }

    /// <inheritdoc />
    public object[] GetKey()
    {
        // Entries that differ only in TranslateTo or in source language produce the same key, even
        // though Equals treats them as different.
        return [TranslateFrom, TranslateToLanguage];
    }

    /// <inheritdoc />
    public bool Equals(AzureTranslationEntry? other)
    {
        if (other == null) return false;
        if (ReferenceEquals(this, other)) return true;
        // The texts match regardless of case, so "Hello" and "HELLO" are equal, but the language
        // tags must match exactly; GetHashCode has to follow the same rules.
        return string.Equals(TranslateFrom, other.TranslateFrom, StringComparison.InvariantCultureIgnoreCase)
            && string.Equals(TranslateTo, other.TranslateTo, StringComparison.InvariantCultureIgnoreCase)
            && TranslateFromLanguage.Equals(other.TranslateFromLanguage)
            && TranslateToLanguage.Equals(other.TranslateToLanguage);
    }

    /// <summary>
    /// 各プロパティに分解
    /// </summary>
    /// <param name="TranslateFrom">翻訳元テキスト</param>
    /// <param name="TranslateTo">翻訳語テキスト</param>
    /// <param name="TranslateFromLanguage">翻訳元言語</param>
    /// <param name="TranslateToLanguage">翻訳先言語</param>
    public void Deconstruct(out string TranslateFrom, out string TranslateTo,
        out LanguageTag TranslateFromLanguage, out LanguageTag TranslateToLanguage)
    {
        // The out parameters share the property names, so the this prefix is needed to read the
        // properties.
        TranslateFrom = this.TranslateFrom;
        TranslateTo = this.TranslateTo;
        TranslateFromLanguage = this.TranslateFromLanguage;
        TranslateToLanguage = this.TranslateToLanguage;
    }

    /// <summary>
    /// プロパティ変更通知
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// プロパティ変更イベントを発行
    /// </summary>
    public void RaisePropertyChanged() => OnPropertyChanged(new PropertyChangedEventArgs(null));

    /// <summary>
    /// PropertyChangedイベントを発行
    /// </summary>
    /// <param name="e">イベント引数</param>
    private void OnPropertyChanged(PropertyChangedEventArgs e) => PropertyChanged?.Invoke(this, e);

    /// <summary>
    /// インスタンスが有効かどうかを検証
    /// </summary>
    /// <returns></returns>
    public bool IsValidate()
    {
        // This runs the full validation, so an invalid entry is logged here just as it is during
        // import.
        return ValidateImportingEntry(out _);
    }

    /// <summary>
    /// インスタンスが有効かどうかを検証し、代替インスタンスを作成
    /// </summary>
    /// <param name="replacement"></param>
    /// <returns></returns>
    public bool ValidateImportingEntry([NotNullWhen(true)] out AzureTranslationEntry? replacement)
    {
        try
        {
            var from = TranslateFrom;
            var to = TranslateTo;
            var fromLang = TranslateFromLanguage;
            var toLang = TranslateToLanguage;
            // The checks run in a fixed order and stop at the first failure, so only one error is
            // logged per entry.
            if (from.IsNullOrEmpty())
            {
                StaticLogger.OnError()?.ZLogError($"翻訳元{from}は正しい形式ではありません。{this}");
                replacement = null;
                return false;
            }
            if (to.IsNullOrEmpty())
            {
                StaticLogger.OnError()?.ZLogError($"翻訳先{to}は正しい形式ではありません。{this}");
                replacement = null;
                return false;
            }
            // A tag with a blank language code is rejected unless it is All, which passes as
            // unspecified. The target tag is checked the same way, so a target of All is also
            // accepted.
            if (fromLang.Language.Code.IsNullOrWhiteSpace() && !fromLang.Equals(KnownLanguageTags.All))
            {
                StaticLogger.OnError()?.ZLogError($"{fromLang} は対応する言語ではありません。{this}");
                replacement = null;
                return false;
            }
            if (toLang.Language.Code.IsNullOrWhiteSpace() && !toLang.Equals(KnownLanguageTags.All))
            {
                StaticLogger.OnError()?.ZLogError($"{toLang} は対応する言語ではありません。{this}");
                replacement = null;
                return false;
            }
            // The replacement is built from the checked values as a new instance, so no
            // PropertyChanged handlers are carried over from this entry.
            replacement = new AzureTranslationEntry(from, to, fromLang, toLang);
            return true;
        }
        catch (Exception e)
        {
            // Any exception thrown while checking is logged and turned into a false result with a
            // null replacement, so callers never see it.
            StaticLogger.OnError()?.ZLogError(e, $"{e.Message}");
            replacement = null;
            return false;
        }
    }

    // ToStringは自動生成

    /// <inheritdoc />
    public override int GetHashCode()
    {
        // The same invariant-culture, case-insensitive comparer as Equals is used, so entries that
        // differ only in text case hash alike.
        var hash = new HashCode();
        hash.Add(TranslateFrom, StringComparer.InvariantCultureIgnoreCase);
        hash.Add(TranslateTo, StringComparer.InvariantCultureIgnoreCase);
        hash.Add(TranslateFromLanguage);
        hash.Add(TranslateToLanguage);
        return hash.ToHashCode();
    }

    /// <summary>
    /// 言語タグを文字列に変換
    /// </summary>
    /// <param name="languageTag"></param>
    /// <returns></returns>
    private string LanguageTagToString(LanguageTag languageTag)
    {
        // Both All and a tag with a blank Value become an empty string, so the display text cannot
        // tell them apart.
        if (languageTag.Equals(KnownLanguageTags.All)) return "";
        if (languageTag.Value.IsNullOrWhiteSpace()) return "";
        return languageTag.Value;
    }

    /// <summary>
    /// 文字列から言語タグに変換
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    private LanguageTag StringToLanguageTag(string str)
    {
        // An empty or whitespace string becomes All, the reverse of LanguageTagToString. Any other
        // string goes to LanguageTag.Parse, and whatever that throws reaches the code that set the
        // property.
        if (str.IsNullOrWhiteSpace()) return KnownLanguageTags.All;
        return LanguageTag.Parse(str);
    }
}
