/*
 * An immutable dictionary entry that pairs a source phrase with its translation and holds a source
 * and a target language tag. Equals and GetHashCode compare both phrases ignoring case and both
 * tags exactly. GetKey identifies an entry by its source phrase and target language only. The Text
 * properties convert tags to and from strings, with the All tag read as an empty string.
 * ValidateImportingEntry checks an entry and returns a fresh copy, and IsSearchMatch looks for a
 * string in every field, also in its ToHankaku and ToZenkaku forms.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Text;
using Cydevex.SourceGenerators.Logging;
using ZLogger;

namespace Cydevex.Translators.Dictionary;

[Logging("StaticLogger", "_logger")]
public sealed partial record AzureTranslationEntry : IDataStoreItem
{
    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger("AzureTranslationEntry");

    [IgnoreDataMember]
    private readonly ILogger<AzureTranslationEntry> _logger = LogManager.CreateLogger<AzureTranslationEntry>();
    

    /// <summary>
    /// Empty phrases, source language All and target English; this entry fails validation until
    /// both phrases are filled in.
    /// </summary>
    public AzureTranslationEntry()
    {
        TranslateFrom         = "";
        TranslateTo           = "";
        TranslateFromLanguage = KnownLanguageTags.All;
        TranslateToLanguage   = KnownLanguageTags.English;
    }

    /// <summary>
    /// Fills exactly the two values GetKey returns; TranslateTo stays empty, so IsValidate returns
    /// false for this entry.
    /// </summary>
    public AzureTranslationEntry(string translateFrom, LanguageTag translateToLanguage)
    {
        TranslateFrom         = translateFrom;
        TranslateTo           = "";
        TranslateFromLanguage = KnownLanguageTags.All;
        TranslateToLanguage   = translateToLanguage;
    }

    public AzureTranslationEntry(string translateFrom, string translateTo, LanguageTag translateFromLanguage,
        LanguageTag translateToLanguage)
    {
        TranslateFrom         = translateFrom;
        TranslateTo           = translateTo;
        TranslateFromLanguage = translateFromLanguage;
        TranslateToLanguage   = translateToLanguage;
    }

    public string TranslateFrom { get; init; }

    public string TranslateTo { get; init; }

    public LanguageTag TranslateFromLanguage { get; init; }

    public LanguageTag TranslateToLanguage { get; init; }

    /// <summary>
    /// Pairs with StringToLanguageTag: All reads as "" and blank text writes back as All, so the
    /// value survives a round trip.
    /// </summary>
    public string TranslateFromLanguageText
    {
        get => LanguageTagToString(TranslateFromLanguage);
        init => TranslateFromLanguage = StringToLanguageTag(value);
    }

    public string TranslateToLanguageText
    {
        get => LanguageTagToString(TranslateToLanguage);
        init => TranslateToLanguage = StringToLanguageTag(value);
    }
    /// <summary>
    /// Only TranslateFrom and TranslateToLanguage make up the key, so two entries that differ only
    /// in TranslateTo or source language share a key but are unequal under Equals.
    /// </summary>
    public object[] GetKey()
    {
        return new object[]
        {
            TranslateFrom,
            TranslateToLanguage
        };
    }


    /// <summary>
    /// Replaces the record's generated equality, so only the four properties are compared and the
    /// logger fields play no part; phrases match ignoring case, so "Hello" equals "hello".
    /// </summary>
    public bool Equals(AzureTranslationEntry? other)
    {
        if (other is null)
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        return
            string.Equals(TranslateFrom, other.TranslateFrom, StringComparison.InvariantCultureIgnoreCase) &&
            string.Equals(TranslateTo, other.TranslateTo, StringComparison.InvariantCultureIgnoreCase) &&
            TranslateFromLanguage.Equals(other.TranslateFromLanguage) &&
            TranslateToLanguage.Equals(other.TranslateToLanguage);
    }
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// A null property name tells listeners that every property may have changed.
    /// </summary>
    public void RaisePropertyChanged()
    {
        OnPropertyChanged(new PropertyChangedEventArgs(null));
    }

    private void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        PropertyChanged?.Invoke(this, e);
    }

    public bool IsValidate()
    {
        return ValidateImportingEntry(out _);
    }


    /// <summary>
    /// Checks run in order and stop at the first failure, which logs an error and sets replacement
    /// to null: empty source, empty target, then each language tag. A tag passes if it has a
    /// language code or is All. Any exception thrown while checking is logged and returns false. On
    /// success replacement is a new entry with the same four values.
    /// </summary>
    public bool ValidateImportingEntry([NotNullWhen(true)] out AzureTranslationEntry? replacement)
    {
        try
        {
            var f  = TranslateFrom;
            var t  = TranslateTo;
            var lf = TranslateFromLanguage;
            var lt = TranslateToLanguage;

            if (f.IsNullOrEmpty())
            {
                StaticLogger.OnError()?.ZLogError($"翻訳元{f}は正しい形式ではありません。", this);
                replacement = null;
                return false;
            }

            if (t.IsNullOrEmpty())
            {
                StaticLogger.OnError()?.ZLogError($"翻訳先{t}は正しい形式ではありません。", this);
                replacement = null;
                return false;
            }

            if (lf.Language.Code.IsNullOrWhiteSpace() && !lf.Equals(KnownLanguageTags.All))
            {
                StaticLogger.OnError()?.ZLogError($"{lf} は対応する言語ではありません。", this);
                replacement = null;
                return false;
            }

            if (lt.Language.Code.IsNullOrWhiteSpace() && !lt.Equals(KnownLanguageTags.All))
            {
                StaticLogger.OnError()?.ZLogError($"{lt} は対応する言語ではありません。", this);
                replacement = null;
                return false;
            }

            replacement = new AzureTranslationEntry(f, t, lf, lt);
            return true;
        }
        catch (Exception exception)
        {
            StaticLogger.OnError()?.ZLogError(exception, $"{exception.Message}");
            replacement = null;
            return false;
        }
    }

    /// <summary>
    /// Uses the same case-insensitive comparer as Equals, so equal entries, such as "Apple" and
    /// "apple" with the same tags, also get the same hash.
    /// </summary>
    public override int GetHashCode()
    {
        HashCode hashCode = new HashCode();
        hashCode.Add(TranslateFrom, StringComparer.InvariantCultureIgnoreCase);
        hashCode.Add(TranslateTo, StringComparer.InvariantCultureIgnoreCase);
        hashCode.Add(TranslateFromLanguage);
        hashCode.Add(TranslateToLanguage);
        return hashCode.ToHashCode();
    }

    /// <summary>
    /// A tag with a blank Value also gives "", so it reads the same as All.
    /// </summary>
    private string LanguageTagToString(LanguageTag languageTag)
    {
        if (languageTag.Equals(KnownLanguageTags.All))
        {
            return "";
        }

        if (languageTag.Value.IsNullOrWhiteSpace())
        {
            return "";
        }

        return languageTag.Value;
    }

    /// <summary>
    /// Blank text becomes All without being parsed; any other text goes to LanguageTag.Parse as
    /// given.
    /// </summary>
    private LanguageTag StringToLanguageTag(string str)
    {
        if (str.IsNullOrWhiteSpace())
        {
            return KnownLanguageTags.All;
        }

        return LanguageTag.Parse(str);
    }

    /// <summary>
    /// string.Contains compares ordinally, so this match is case-sensitive, unlike Equals.
    /// </summary>
    public bool IsSearchMatch(string x)
    {
        bool dt = TranslateFrom.Contains(x)
                    || TranslateFrom.Contains(x.ToHankaku())
                    || TranslateFrom.Contains(x.ToZenkaku());

        bool dx = TranslateTo.Contains(x)
                    || TranslateTo.Contains(x.ToHankaku())
                    || TranslateTo.Contains(x.ToZenkaku());
        
        
        bool f = TranslateToLanguage.DisplayString.Contains(x)
                    || TranslateToLanguage.DisplayString.Contains(x.ToHankaku())
                    || TranslateToLanguage.DisplayString.Contains(x.ToZenkaku());
        
        bool t = TranslateFromLanguage.DisplayString.Contains(x)
                    || TranslateFromLanguage.DisplayString.Contains(x.ToHankaku())
                    || TranslateFromLanguage.DisplayString.Contains(x.ToZenkaku());
        
        
        return dt || dx || f || t;
    }
}
