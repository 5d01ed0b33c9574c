/*
 * Immutable settings for the Azure translator: the source and target languages, an optional
 * intermediate language for two-step translation, the custom-translator category, where the SQLite
 * dictionary file lives, and whether the dynamic-dictionary workaround is applied.
 */
#region

using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Location;

#endregion

namespace Cydevex.Translators.Azure.Settings;

public sealed record AzureTranslatorSetting
{
    #region Constants, Statics

    public const string PropertyName = "AzureTranslatorSetting";

    #endregion

    #region Properties

    public string? SelectedProfile { get; init; }

    public bool UseTwoStepTranslation { get; init; }

    public LanguageTag TranslateTo { get; init; } = KnownLanguageTags.English;

    public LanguageTag TranslateFrom { get; init; } = KnownLanguageTags.Auto;

    public LanguageTag TwoStepTranslationLanguage { get; init; } = KnownLanguageTags.English;

    public bool UseCustomTranslator { get; init; }

    public string Category { get; init; } = default!;

    public SpecialPath Dictionary { get; init; } = new SpecialPath(SpecialDirectory.UserLocalApplication,
        @"azure-translator.sqlite3");

    /// <summary>
    /// TranslationTextProcessor reads this flag. When it is true, a zero-width space is written
    /// before every dictionary-wrapped term.
    /// </summary>
    public bool EnableAzureDynamicDictionaryBugFix { get; init; } = true;

    #endregion
}
