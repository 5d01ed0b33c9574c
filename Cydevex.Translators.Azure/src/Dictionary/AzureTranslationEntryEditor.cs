/*
 * Editable form of an AzureTranslationEntry that raises change notifications, used through the
 * IDataStoreItemEditor contract. It holds the source text, the target text and the two language
 * tags. UpdateAll and UpdateValues load values by writing the backing fields directly, then raise
 * one notification with an empty property name. GetResult builds an entry without any checks,
 * while ValidateImportingEntry and IsValidate check the values first and log each rejection.
 */
using System.Runtime.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Text;
using Cydevex.SourceGenerators.Logging;
using ZLogger;

namespace Cydevex.Translators.Azure.Dictionary;

[Logging(StaticLoggerName = "StaticLogger")]
public sealed partial class AzureTranslationEntryEditor : ObservableObject, IDataStoreItemEditor<AzureTranslationEntry>
{
    [ObservableProperty]
    private string _translateFrom;

    [ObservableProperty]private string _translateTo;
    [ObservableProperty] private LanguageTag _translateFromLanguage;
    [ObservableProperty] private LanguageTag _translateToLanguage;


    [IgnoreDataMember]
    private readonly ILogger<AzureTranslationEntryEditor> _logger = LogManager.CreateLogger<AzureTranslationEntryEditor>();

    public AzureTranslationEntryEditor(string translateFrom, string translateTo, LanguageTag translateFromLanguage, LanguageTag translateToLanguage)
    {
        _translateFrom = translateFrom;
        _translateTo = translateTo;
        _translateFromLanguage = translateFromLanguage;
        _translateToLanguage = translateToLanguage;
    }

    /// <summary>
    /// Default state: empty texts, source language KnownLanguageTags.All and target English. The
    /// empty texts fail ValidateImportingEntry until they are filled.
    /// </summary>
    public AzureTranslationEntryEditor()
    {
        _translateFrom = "";
        _translateTo = "";
        _translateFromLanguage = KnownLanguageTags.All;
        _translateToLanguage = KnownLanguageTags.English;
    }

    public void UpdateAll(AzureTranslationEntry self)
    {
        _translateFrom = self.TranslateFrom;
        _translateTo = self.TranslateTo;
        _translateFromLanguage = self.TranslateFromLanguage;
        _translateToLanguage = self.TranslateToLanguage;
        // The field writes above bypass the generated setters and raise nothing, so listeners must
        // re-read every property.
        OnPropertyChanged(string.Empty);
    }

    public AzureTranslationEntry GetResult() => new(TranslateFrom, TranslateTo, TranslateFromLanguage, TranslateToLanguage);

    /// <summary>
    /// Matches the table's composite primary key (TranslateFrom, TranslateToLanguage). Two entries
    /// with the same text and target language but different source languages therefore share one
    /// key.
    /// </summary>
    public object[] GetKey() => [TranslateFrom, TranslateToLanguage];


    public bool IsValidate() => ValidateImportingEntry(out _);

    /// <summary>
    /// Changes only the target text and the source language, leaving TranslateFrom and
    /// TranslateToLanguage, the two key parts, untouched.
    /// </summary>
    public void UpdateValues(AzureTranslationEntry self)
    {
        _translateTo = self.TranslateTo;
        _translateFromLanguage = self.TranslateFromLanguage;
        OnPropertyChanged(string.Empty);
    }

    /// <summary>
    /// Reads each property once, then checks in order: empty source text, empty target text, and
    /// for each language a blank code unless the tag equals KnownLanguageTags.All. The first
    /// failure logs and returns false with a null replacement. Example: the default constructor's
    /// values fail at the first check, on the empty TranslateFrom.
    /// </summary>
    public bool ValidateImportingEntry(out AzureTranslationEntry replacement)
    {
        try
        {
            var translateFrom = TranslateFrom;
            var translateTo = TranslateTo;
            var translateFromLanguage = TranslateFromLanguage;
            var translateToLanguage = TranslateToLanguage;


            if (translateFrom.IsNullOrEmpty())
            {
                StaticLogger.OnError()?.ZLogError($"翻訳元{translateFrom}は正しい形式ではありません。{this}");
                replacement = null;
                return false;
            }

            if (translateTo.IsNullOrEmpty())
            {
                StaticLogger.OnError()?.ZLogError($"翻訳先{translateTo}は正しい形式ではありません。{this}");
                replacement = null;
                return false;
            }

            if (translateFromLanguage.Language.Code.IsNullOrWhiteSpace() && !translateFromLanguage.Equals(KnownLanguageTags.All))
            {
                StaticLogger.OnError()?.ZLogError($"{translateFromLanguage} は対応する言語ではありません。{this}");
                replacement = null;
                return false;
            }

            if (translateToLanguage.Language.Code.IsNullOrWhiteSpace() && !translateToLanguage.Equals(KnownLanguageTags.All))
            {
                StaticLogger.OnError()?.ZLogError($"{translateToLanguage} は対応する言語ではありません。{this}");
                replacement = null;
                return false;
            }

            replacement = new AzureTranslationEntry(translateFrom, translateTo, translateFromLanguage, translateToLanguage);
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
