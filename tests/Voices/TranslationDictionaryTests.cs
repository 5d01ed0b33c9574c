/*
 * Tests importing and exporting the translation dictionary through AzureTranslationDictionaryIo
 * over a SQLite store in a temp folder, and reading files with AzureDictionaryFile.ReadAuto. The
 * store is opened with _cache, so entries saved through it can also be checked in the cache. Key
 * turns an entry into 'word/from language/to language', so entry sets can be compared as sorted
 * strings.
 */
using System.Text.Json;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Location;
using Cydevex.Extensions.Options;
using Cydevex.Translators.Azure.Dictionary;
using Cydevex.Translators.Azure.Dictionary.Dapper;
using Cydevex.Translators.Dictionary;

namespace JukeDoX4.Tests.Voices;

public sealed class TranslationDictionaryTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("jukedox4-translators-").FullName;
    private readonly AzureTranslationDataStoreCache _cache = new();

    public void Dispose() => _cache.Dispose();

    [Fact]
    public async Task A_csv_dictionary_is_imported_then_exported_as_xml_and_as_a_csv_template()
    {
        var setting = new TranslatorSettingOwner(new JsonSettingRegistry(Path.Combine(_dir, "setting.json"), new JsonSerializerOptions()));
        // The dictionary database is pointed at a file inside the temp folder.
        setting.CurrentValue = setting.CurrentValue with { Dictionary = new SpecialPath(SpecialDirectory.None, Path.Combine(_dir, "azure-translator.sqlite3")) };
        using var context = new TranslationDapperDataStoreProvider(new TranslationDbConnectionProvider(setting), [new TranslationDapperTableConfigurator()], [_cache]).Open(true);
        var store = context.Current;
        store.Initialize();
        var csv = Path.Combine(_dir, "words.csv");
        // A header row of language codes, then one word per language on each row; the second row
        // leaves French empty.
        File.WriteAllText(csv, "ja,en,fr\n猫,cat,chat\n犬,dog,\n");
        var io = new AzureTranslationDictionaryIo(store);

        await io.ImportAsync(csv.AsFilePath());
        store.SaveChanges();

        // 8 entries: the first row links three words, giving one entry for each of the 6 ordered
        // language pairs, and the second row links two words, giving 2.
        Assert.Equal(8, store.Set<AzureTranslationEntry>().GetLatest().Count());
        Assert.Equal(["cat"], _cache.Entries(KnownLanguageTags.English, KnownLanguageTags.Japanese).Where(x => x.TranslateFrom == "猫").Select(x => x.TranslateTo));

        var xml = Path.Combine(_dir, "words.xml");
        await io.ExportAsync(xml.AsFilePath());
        // The exported XML, read back, holds the same entries as the store.
        Assert.Equal(store.Set<AzureTranslationEntry>().GetLatest().OrderBy(Key), AzureDictionaryFile.ReadAuto(xml).OrderBy(Key));

        var template = Path.Combine(_dir, "template.csv");
        await io.WriteTemplateAsync(template.AsFilePath(), [KnownLanguageTags.Japanese, KnownLanguageTags.English]);
        // The template for ja and en has one row per ja–en pair after its header. Reading it back
        // gives both directions of each pair.
        Assert.Equal(["犬,dog", "猫,cat"], File.ReadAllLines(template).Skip(1).Order(StringComparer.Ordinal));
        Assert.Equal(["cat/en/ja", "dog/en/ja", "犬/ja/en", "猫/ja/en"], AzureDictionaryFile.ReadAuto(template).Select(Key).Order(StringComparer.Ordinal));
    }

    [Fact]
    public void A_csv_dictionary_with_an_upper_case_extension_is_read_as_csv()
    {
        // The upper-case extension still selects the CSV reader, giving one entry in each
        // direction.
        var csv = Path.Combine(_dir, "WORDS.CSV");
        File.WriteAllText(csv, "ja,en\n猫,cat\n");

        Assert.Equal(["cat/en/ja", "猫/ja/en"], AzureDictionaryFile.ReadAuto(csv).Select(Key).Order(StringComparer.Ordinal));
    }

    private static string Key(AzureTranslationEntry entry) => $"{entry.TranslateFrom}/{entry.TranslateFromLanguage.Value}/{entry.TranslateToLanguage.Value}";
}
