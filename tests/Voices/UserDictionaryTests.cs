/*
 * Tests the voice user dictionary against a temporary folder. Each test opens a data store through
 * a Dapper provider backed by a SQLite file in that folder and initializes it. It then writes mute
 * and SAPI entries directly, through import services fed by the composite file reader, or through
 * editors. Results are read back through the store or through the mute and SAPI providers that
 * were handed to the store provider. The constructor must set the database path on the option
 * owner before the provider is built from it.
 */
using System.Text.Json;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Location;
using Cydevex.Extensions.Options;
using Cydevex.Voices;
using Cydevex.Voices.Dictionary;
using Cydevex.Voices.Dictionary.Dapper;
using Cydevex.Voices.Dictionary.Import;
using Cydevex.Voices.Dictionary.IO;
using Cydevex.Voices.Dictionary.Mute;
using Cydevex.Voices.Dictionary.Sapi;

namespace JukeDoX4.Tests.Voices;

public sealed class UserDictionaryTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own folder, settings file
    /// and database file.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory("jukedox4-voices-").FullName;
    /// <summary>
    /// These two providers are passed to the store provider and later queried directly for the
    /// entries that voices receive.
    /// </summary>
    private readonly MuteDataStoreProvider _mute = new();
    private readonly SapiDataStoreProvider _sapi = new();
    private readonly VoiceDapperDataStoreProvider _provider;

    /// <summary>
    /// This is a minimal IVoice used to ask the SAPI provider which entries a voice of a given
    /// language gets; Is matches only the exact id text.
    /// </summary>
    private sealed record Voice(string IdText, LanguageTag Language) : IVoice
    {
        public string DisplayName => IdText;
        public string DisplayEngineName => "SAPI音声";
        public int EnginePriority => 100;
        public bool IsEmbedded => true;
        public bool IsCloud => false;
        public bool Is(string nameOrId) => IdText == nameOrId;
    }

    public UserDictionaryTests()
    {
        // The settings registry keeps its JSON file inside the temporary folder, so tests never
        // touch a shared settings file.
        var owner = new VoiceDictionarySqLiteOptionOwner(new JsonSettingRegistry(Path.Combine(_dir, "setting.json"), new JsonSerializerOptions()));
        // The path is assigned before the owner is handed to the configurator, which points the
        // store at dictionary.sqlite in this test's folder.
        owner.CurrentValue = new VoiceDictionarySqLiteOption { SqLiteDatabaseFile = new SpecialPath(SpecialDirectory.None, Path.Combine(_dir, "dictionary.sqlite")) };
        // Table configurators and entry providers are both listed mute first, then SAPI.
        _provider = new VoiceDapperDataStoreProvider(new SqliteDapperConfigurator(owner),
            [new MuteDapperTableConfigurator(), new SapiDapperTableConfigurator()], [_mute, _sapi]);
    }

    public void Dispose()
    {
        _mute.Dispose();
        _sapi.Dispose();
    }

    /// <summary>
    /// File.WriteAllText overwrites any earlier file of the same name, which the line-ending test
    /// relies on when it rewrites the same two files in its loop.
    /// </summary>
    private string Write(string name, string content)
    {
        var path = Path.Combine(_dir, name);
        File.WriteAllText(path, content);
        return path;
    }

    /// <summary>
    /// The dictionary file readers in the order the voices module registers them, as the import
    /// dialogs read a file.
    /// </summary>
    internal static readonly CompositeDictionaryFileReader Reader =
        new([new JsonDictionaryFile(), new MuteDictionaryFile(), new JukeDoXDictionaryFile(), new OldJukeDoXDictionaryFile()]);

    [Fact]
    public async Task Each_file_format_is_read_and_imported_into_the_mute_dictionary()
    {
        // There is one file per readable format: comma text, space text, JSON carrying an engine,
        // and mute XML.
        var files = new[]
        {
            Write("comma.txt", "静か,しずか,名詞,0," + Environment.NewLine),
            Write("space.txt", "沈黙 ちんもく" + Environment.NewLine),
            Write("words.json", """[{"Word":"無音","Engine":"SAPI音声"}]"""),
            Write("mute.xml", "<mute><entries><entry>休止</entry></entries></mute>"),
        };
        using var context = _provider.Open(true);
        var store = context.Current;
        store.Initialize();
        IDictionaryImportService service = new MuteDictionaryImportService(store);

        var imports = new List<IImportEntry>();
        foreach (var file in files)
        {
            // Entries are appended in file order, so the positions asserted below are comma,
            // space, JSON and XML in that order.
            imports.AddRange(await service.Convert(await Reader.ReadFile(file, CancellationToken.None), CancellationToken.None).ToArrayAsync());
        }

        // Entries that carry a reading are converted and wait for the user's choice.
        Assert.Equal([ImportAction.None, ImportAction.None, ImportAction.Upsert, ImportAction.Upsert], imports.Select(x => x.ImportAction));
        Assert.Equal([ImportSupportFlag.Converted, ImportSupportFlag.Converted, ImportSupportFlag.AsIs, ImportSupportFlag.AsIs], imports.Select(x => x.SupportFlag));
        // Both converted entries start with ImportAction.None, so without this line they would be
        // skipped and only two words would land in the store.
        foreach (var entry in imports) entry.ImportAction = ImportAction.Upsert;
        await service.Import(imports, CancellationToken.None);
        // SaveChanges comes after Import and before the mute provider is read; the provider is
        // only queried once the changes are committed.
        store.SaveChanges();

        var entries = _mute.GetEntries(null).ToArray();
        // The words are sorted ordinally because the order in which the provider returns them is
        // not asserted.
        Assert.Equal(["休止", "沈黙", "無音", "静か"], entries.Select(x => x.Word).Order(StringComparer.Ordinal));
        Assert.Equal("SAPI音声", entries.Single(x => x.Word == "無音").Engine);
    }

    [Fact]
    public async Task A_clashing_sapi_word_is_renamed_by_the_safe_action_and_replaced_by_upsert()
    {
        using var context = _provider.Open(true);
        var store = context.Current;
        store.Initialize();
        // This seeds the entry that the file's first line duplicates exactly and its second line
        // clashes with.
        store.Upsert(new SapiEntry("JukeDoX", "じゅーくどっくす", KnownLanguageTags.English));
        store.SaveChanges();
        var file = Write("sapi.json", """
            [{"Word":"JukeDoX","Reading":"じゅーくどっくす","Language":"en"},
             {"Word":"JukeDoX","Reading":"じぇいでぃーえっくす","Language":"en"}]
            """);
        IDictionaryImportService service = new SapiDictionaryImportService(store);

        var imports = await service.Convert(await Reader.ReadFile(file, CancellationToken.None), CancellationToken.None).ToArrayAsync();
        // The second line has the same word and language but a different reading, which counts as
        // a key clash rather than a duplicate.
        Assert.Equal([ImportExistFlag.SameEntryExists, ImportExistFlag.SameKeyExists], imports.Select(x => x.ExistFlag));
        Assert.Equal([ImportAction.None, ImportAction.Safe], imports.Select(x => x.ImportAction));
        await service.Import(imports, CancellationToken.None);
        store.SaveChanges();

        // Safe keeps the existing entry and stores the clashing one under the word with the
        // full-width suffix "＿１".
        Assert.Equal([("JukeDoX", "じゅーくどっくす"), ("JukeDoX＿１", "じぇいでぃーえっくす")],
            store.Set<SapiEntry>().GetLatest().OrderBy(x => x.Word, StringComparer.Ordinal).Select(x => (x.Word, x.Reading)));

        // Re-importing only the clashing entry with Upsert overwrites the reading of the original
        // "JukeDoX" instead of adding another copy.
        imports[1].ImportAction = ImportAction.Upsert;
        await service.Import([imports[1]], CancellationToken.None);
        store.SaveChanges();

        // Find locates the entry with an empty reading, so the reading is not part of what it
        // matches on.
        Assert.Equal("じぇいでぃーえっくす", store.Find(new SapiEntry("JukeDoX", "", KnownLanguageTags.English))?.Reading);
        // Two entries remain: the original with its new reading and the renamed copy from the Safe
        // import.
        Assert.Equal(2, _sapi.GetEntries(null!).Count());
    }

    [Fact]
    public void A_sapi_word_for_all_languages_reaches_every_voice_and_a_language_word_only_its_own()
    {
        using var context = _provider.Open(true);
        var store = context.Current;
        store.Initialize();
        store.Upsert(new SapiEntry("JukeDoX", "じゅーくどっくす", KnownLanguageTags.All));
        store.Upsert(new SapiEntry("Cydevex", "さいでべっくす", KnownLanguageTags.English));
        store.SaveChanges();

        // The Japanese voice gets only the all-languages word; the English-only word is filtered
        // out.
        Assert.Equal(["JukeDoX"], _sapi.GetEntries(new Voice("Haruka", KnownLanguageTags.Japanese)).Select(x => x.Word));
        Assert.Equal(["Cydevex", "JukeDoX"], _sapi.GetEntries(new Voice("Zira", KnownLanguageTags.English)).Select(x => x.Word).Order(StringComparer.Ordinal));
    }

    [Fact]
    public async Task Entries_written_in_each_writable_format_read_back_the_same()
    {
        IReadOnlyList<IImportableDictionaryEntry> entries =
        [
            new SapiEntry("JukeDoX", "じゅーくどっくす", KnownLanguageTags.English, "Haruka"),
            new MuteEntry("静か"),
        ];
        // Each format uses the same class for writing and reading, so this checks that the format
        // round-trips within itself.
        var formats = new (IDictionaryFileWriter Writer, IDictionaryFileReader Reader, string File)[]
        {
            (new JukeDoXDictionaryFile(), new JukeDoXDictionaryFile(), "comma.txt"),
            (new OldJukeDoXDictionaryFile(), new OldJukeDoXDictionaryFile(), "space.txt"),
            (new JsonDictionaryFile(), new JsonDictionaryFile(), "words.json"),
        };

        foreach (var (writer, reader, name) in formats)
        {
            var file = Path.Combine(_dir, name);
            await writer.WriteAsync(entries, file, CancellationToken.None);
            var read = (await reader.ReadAsync(file, CancellationToken.None)).Select(x => x.ToIntermediate()).ToArray();

            // The mute entry has no reading but still comes back as the second word in every
            // format.
            Assert.Equal(["JukeDoX", "静か"], read.Select(x => x.GetWord()));
            Assert.Equal("じゅーくどっくす", read[0].GetReading());
            // Only JSON is compared in full; for the two text formats just the word and the
            // reading are asserted.
            if (reader is JsonDictionaryFile)
            {
                Assert.Equal(entries.Select(x => x.ToIntermediate()), read);
            }
        }
    }

    [Fact]
    public async Task Comma_and_space_files_with_either_line_ending_read_each_line_as_one_entry()
    {
        // Both line endings are tried, and each file ends with a newline; the exact two-item
        // asserts show that a trailing newline yields no empty entry.
        foreach (var newLine in new[] { "\r\n", "\n" })
        {
            var comma = await new JukeDoXDictionaryFile().ReadAsync(Write("comma.txt", $"猫,ねこ{newLine}犬,いぬ{newLine}"), CancellationToken.None);
            var space = await new OldJukeDoXDictionaryFile().ReadAsync(Write("space.txt", $"猫 ねこ{newLine}犬 いぬ{newLine}"), CancellationToken.None);

            Assert.Equal(["ねこ", "いぬ"], comma.Select(x => x.ToIntermediate().GetReading()));
            Assert.Equal(["ねこ", "いぬ"], space.Select(x => x.ToIntermediate().GetReading()));
        }
    }

    [Fact]
    public void Mute_and_sapi_words_are_added_removed_and_brought_back_by_undo()
    {
        // Initialization runs in a separately disposed context before the editors open their own.
        using (var context = _provider.Open(true))
        {
            context.Current.Initialize();
        }

        var muteEditor = new DataStoreEditor<MuteEntry, MuteEntryEditor>(_provider.Open(true).Current, new MuteEntryEditor("静か"));
        muteEditor.Editing.Engine = "SAPI音声";
        Assert.True(muteEditor.CanUpsert.Value);
        muteEditor.Upsert();
        // After the first upsert the word exists, so the editor switches to Update mode.
        Assert.Equal(UpsertMode.Update, muteEditor.Mode.Value);
        // Remove acts only on selected items, so the single row is selected first.
        muteEditor.Items.Single().Selected = true;
        muteEditor.Remove();
        Assert.Empty(muteEditor.Items);
        muteEditor.Undo();
        // Undo restores the entry together with the engine it was saved with.
        Assert.Equal("SAPI音声", muteEditor.Items.Single().Entity.Engine);

        // The SAPI editor shares the mute editor's data store, so both work on one context.
        var sapiEditor = new DataStoreEditor<SapiEntry, SapiEntryEditor>(muteEditor.DataStore, new SapiEntryEditor("JukeDoX", "じゅーくどっくす", KnownLanguageTags.English));
        sapiEditor.Upsert();
        sapiEditor.Editing.Language = KnownLanguageTags.Japanese;
        // Changing only the language and upserting again adds a second entry, because the language
        // is part of what identifies a SAPI word.
        sapiEditor.Upsert();
        Assert.Equal(2, sapiEditor.Items.Count);
        // Reset empties the SAPI editor's items while the mute editor's single entry stays.
        sapiEditor.Reset();
        Assert.Empty(sapiEditor.Items);
        Assert.Single(muteEditor.Items);
    }
}
