/*
 * Holds the four values of AzureTranslationEntry as mutable state that raises change
 * notifications, with ObservableProperty fields producing the public properties. UpdateAll and
 * UpdateValues load values from an entry, and GetResult builds a new immutable entry from the
 * current values. GetKey and validation follow the same rules as the entry.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Text;
using Cydevex.SourceGenerators.Logging;
using ZLogger;

namespace Cydevex.Translators.Dictionary;

[Logging("StaticLogger", "_logger")]
public sealed partial class AzureTranslationEntryEditor : ObservableObject, IDataStoreItemEditor<AzureTranslationEntry>
{
    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger("AzureTranslationEntryEditor");

    [ObservableProperty]
    private string _translateFrom;

    [ObservableProperty]
    private string _translateTo;

    [ObservableProperty]
    private LanguageTag _translateFromLanguage;

    [ObservableProperty]
    private LanguageTag _translateToLanguage;

    [IgnoreDataMember]
    private readonly ILogger<AzureTranslationEntryEditor> _logger = LogManager.CreateLogger<AzureTranslationEntryEditor>();


    public AzureTranslationEntryEditor(string translateFrom, string translateTo, LanguageTag translateFromLanguage,
        LanguageTag translateToLanguage)
    {
        _translateFrom         = translateFrom;
        _translateTo           = translateTo;
        _translateFromLanguage = translateFromLanguage;
        _translateToLanguage   = translateToLanguage;
    }

    /// <summary>
    /// Same defaults as the entry's parameterless constructor: empty phrases, source All, target
    /// English.
    /// </summary>
    public AzureTranslationEntryEditor()
    {
        _translateFrom         = "";
        _translateTo           = "";
        _translateFromLanguage = KnownLanguageTags.All;
        _translateToLanguage   = KnownLanguageTags.English;
    }


    /// <summary>
    /// Writes the backing fields directly, which skips the per-property notifications. It then
    /// raises a single event with an empty name, so listeners refresh every property.
    /// </summary>
    public void UpdateAll(AzureTranslationEntry self)
    {
        _translateFrom         = self.TranslateFrom;
        _translateTo           = self.TranslateTo;
        _translateFromLanguage = self.TranslateFromLanguage;
        _translateToLanguage   = self.TranslateToLanguage;

        OnPropertyChanged(string.Empty);
    }

    /// <summary>
    /// The returned entry is a snapshot: later edits to this editor do not change it.
    /// </summary>
    public AzureTranslationEntry GetResult()
    {
        return new AzureTranslationEntry(TranslateFrom, TranslateTo, TranslateFromLanguage, TranslateToLanguage);
    }

    /// <summary>
    /// Same key parts as AzureTranslationEntry.GetKey, taken from the current property values.
    /// </summary>
    public object[] GetKey()
    {
        return new object[]
        {
            TranslateFrom,
            TranslateToLanguage
        };
    }

    public bool IsValidate()
    {
        return ValidateImportingEntry(out _);
    }

    /// <summary>
    /// Copies only TranslateTo and TranslateFromLanguage. TranslateFrom and TranslateToLanguage,
    /// the two GetKey parts, stay as they were, even when the given entry has a different key.
    /// </summary>
    public void UpdateValues(AzureTranslationEntry self)
    {
        _translateTo           = self.TranslateTo;
        _translateFromLanguage = self.TranslateFromLanguage;

        OnPropertyChanged(string.Empty);
    }

    /// <summary>
    /// Same checks in the same order as AzureTranslationEntry.ValidateImportingEntry, applied to
    /// the current property values; on success replacement is built from them, as in GetResult.
    /// </summary>
    public bool ValidateImportingEntry([NotNullWhen(true)] out AzureTranslationEntry? replacement)
    {
        try
        {
            string f       = TranslateFrom;
            string t       = TranslateTo;
            LanguageTag lf = TranslateFromLanguage;
            LanguageTag lt = TranslateToLanguage;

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
}
