/*
 * Registers the Azure translation dictionary as a dictionary descriptor. It supplies display
 * metadata and opens the translation-dictionary editor to register a single word. For bulk imports
 * it converts entries against an opened data store, lets the user pick import actions in a dialog,
 * then imports and saves.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Prism.Ioc;
using Prism.Services.Dialogs;
using Cydevex.Extensions;
using Cydevex.Extensions.EnumeratedType;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.WPF.Prism.Dialogs;
using Cydevex.JukeDoX.Dictionary;
using Cydevex.JukeDoX4.Translation.Azure.Dictionary;
using Cydevex.Voices.Dictionary.Import;
using Cydevex.Extensions.DataStore;
using System.Linq;
using Cydevex.Translators.Dictionary;

namespace Cydevex.JukeDoX4.Translation.Azure.Dictionary;public sealed class AzureTranslationDictionary : IDictionaryDescriptor
{
    public int Priority { get; } = 10000;

    private readonly IDialogServiceEx _dialogServiceEx;

    private readonly IDictionaryImportDialogService _dictionaryImportDialogService;

    private readonly IContainerExtension _containerExtension;

    public AzureTranslationDictionary(IDialogServiceEx dialogServiceEx, IDictionaryImportDialogService dictionaryImportDialogService, IContainerExtension containerExtension)
    {
        _dialogServiceEx = dialogServiceEx;
        _dictionaryImportDialogService = dictionaryImportDialogService;
        _containerExtension = containerExtension;
    }
    public DictionaryType DictionaryType
        => DictionaryType.AzureIdentity;

    public string Name
        => DictionaryType.GetDisplayName() ?? "";

    public string Description
        => DictionaryType.GetDescription() ?? "";

    public string NavigateName
        => "TranslateDictionaryControl";

    /// <summary>
    /// Returns at once while the asynchronous import runs in the background through FireAndForget,
    /// so callers get no completion signal.
    /// </summary>
    public void ShowImportDialog(IReadOnlyList<IImportableDictionaryEntry> entries)
        => ShowImportDialogAsync(entries).AsTask().FireAndForget();

    private async ValueTask ShowImportDialogAsync(IReadOnlyList<IImportableDictionaryEntry> entries)
    {
        // The data store provider is resolved from the container on each import rather than
        // injected, so every import opens its own store at call time.
        var dataStoreProvider = _containerExtension.Resolve<ITranslationDictionaryDataStoreProvider>();

        // The store stays open until the method ends, covering the awaited conversion as well as
        // the later Import and SaveChanges.
        using var db = dataStoreProvider.Open(true);

        IDictionaryImportService importService = new AzureTranslationDictionaryImportService(db.Current);

        // The conversion stream is fully materialized before the dialog is shown, because the
        // dialog receives the complete result list.
        var result = await importService.Convert(entries, CancellationToken.None).ToArrayAsync();

        var importEntries = _dictionaryImportDialogService.ShowSelectImportActionDialog(result);

        // A null result means no import entries came back from the selection dialog, and in that
        // case nothing is imported or saved.
        if (importEntries != null)
        {
            await importService.Import(importEntries, CancellationToken.None);
            // Changes made by Import are persisted only here, after the import has finished.
            db.Current.SaveChanges();
        }
    }

    public void ShowRegisterDialog(string word, string? readingHint, LanguageTag? languageTag)
    {
        // A null reading hint becomes an empty target and a null language falls back to English,
        // so the dialog always receives all three keys.
        var parameter = new DialogParameters()
        {
            { "From", word },
            { "To", readingHint ?? "" },
            { "ToLanguage", languageTag ?? KnownLanguageTags.English }
        };

        // Uses the same dialog name that NavigateName reports.
        _dialogServiceEx.ShowOrActivate("TranslateDictionaryControl", parameter);
    }
}
