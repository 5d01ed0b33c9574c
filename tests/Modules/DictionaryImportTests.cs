/*
 * Seeds an Azure translation dictionary in a temporary SQLite file with one entry, converts two
 * imported words through the module's import service, and hands the result to the import dialog's
 * view model. The test checks the actions proposed per entry, changes the selection and action
 * through the dialog's commands, confirms, and then runs the service's Import on the same entries
 * and saves. The entries array is shared between dialog and service, so whatever the dialog sets
 * on it is what the service writes.
 */
using System.Text.Json;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Location;
using Cydevex.Extensions.Options;
using Cydevex.JukeDoX4.Translation.Azure.Dictionary;
using Cydevex.JukeDoX4.Translation.Azure.Setting;
using Cydevex.JukeDoX4.Voices.Dictionary.Import;
using Cydevex.Translators.Azure.Dictionary;
using Cydevex.Translators.Azure.Dictionary.Dapper;
using Cydevex.Translators.Dictionary;
using Cydevex.Voices.Dictionary.Import;
using Cydevex.Voices.Dictionary.IO;
using Prism.Services.Dialogs;

namespace JukeDoX4.Tests.Modules;

/// <summary>
/// Importing words into the translation dictionary: the module's import service converts them, the
/// import dialog's view model picks the actions and confirms, and the service writes them.
/// </summary>
public sealed class DictionaryImportTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("jukedox4-import-").FullName;
    /// <summary>
    /// The cache is passed to the data store provider below and disposed with the test, after the
    /// store's context.
    /// </summary>
    private readonly AzureTranslationDataStoreCache _cache = new();

    public void Dispose()
    {
        _cache.Dispose();
        Directory.Delete(_dir, true);
    }

    /// <summary>
    /// Builds an import entry the way a JSON import file would give it: a map with "Word" and
    /// "Reading" keys.
    /// </summary>
    private static JsonDictionaryEntry Word(string word, string reading) => new(new Dictionary<string, string> { ["Word"] = word, ["Reading"] = reading });

    [Fact]
    public async Task Words_are_imported_into_the_translation_dictionary_with_the_actions_chosen_in_the_dialog()
    {
        var setting = new AzureTranslatorSettingOwner(new JsonSettingRegistry(Path.Combine(_dir, "setting.json"), new JsonSerializerOptions()));
        setting.CurrentValue = setting.CurrentValue with { Dictionary = new SpecialPath(SpecialDirectory.None, Path.Combine(_dir, "azure-translator.sqlite3")) };
        // The connection provider reads the dictionary path from the setting owner, so the path
        // has to be set above before Open.
        using var context = new TranslationDapperDataStoreProvider(new TranslationDbConnectionProvider(setting), [new TranslationDapperTableConfigurator()], [_cache]).Open(true);
        var store = context.Current;
        store.Initialize();
        // The seeded "世界" → "World" entry is what makes the imported "世界" a conflict.
        store.Upsert(new AzureTranslationEntry("世界", "World", KnownLanguageTags.All, KnownLanguageTags.English));
        store.SaveChanges();

        IDictionaryImportService service = new AzureTranslationDictionaryImportService(store);
        // The converter must tell the two words apart: "世界" already exists, "新語" does not.
        var entries = await service.Convert([Word("世界", "Earth"), Word("新語", "Neologism")], CancellationToken.None).ToArrayAsync();
        using var dialog = new DictionaryImportControlViewModel(entries);
        // The conflicting word is proposed as Safe and the new word as Upsert.
        Assert.Equal([ImportAction.Safe, ImportAction.Upsert], dialog.Items.Select(x => x.ImportEntry.ImportAction));
        IDialogResult? closed = null;
        dialog.RequestClose += x => closed = x;

        // Item 1 is "新語"; SetAction applies to the selected items, and Import raises RequestClose,
        // captured above.
        dialog.Items[1].Selected = true;
        dialog.SetAction.Execute(ImportAction.Upsert);
        dialog.Import.Execute();
        // Import runs on the same array the dialog edited, and the changes are visible only after
        // SaveChanges.
        await service.Import(entries, CancellationToken.None);
        store.SaveChanges();

        Assert.Equal(ButtonResult.OK, closed?.Result);
        // The sorted result keeps "世界" → "World", stores the conflicting "Earth" under "世界＿１"
        // instead of overwriting it, and adds "新語".
        Assert.Equal([("世界", "World"), ("世界＿１", "Earth"), ("新語", "Neologism")],
            store.Set<AzureTranslationEntry>().GetLatest().Select(x => (x.TranslateFrom, x.TranslateTo)).Order());
    }
}
