/*
 * Builds a DryIoc container with a JSON setting file, a SQLite-backed Dapper voice dictionary and
 * the mute data store provider, and points the database at a file in a per-test temporary
 * directory. It creates the schema through a store it opens and disposes, then runs the screen's
 * sequence: a DictionaryEditorContext for one word, a DataStoreEditor upsert through the context's
 * data provider, and disposal of the editor and then the context. The final assertion reads the
 * entries back through the mute provider, so the word is found only if disposing the context wrote
 * it to the database.
 */
using Prism.DryIoc;
using Prism.Ioc;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.Location;
using Cydevex.Extensions.WPF.Ioc;
using Cydevex.Extensions.WPF.Prism.Ioc;
using Cydevex.JukeDoX.Dictionary;
using Cydevex.Voices.Dictionary;
using Cydevex.Voices.Dictionary.Dapper;
using Cydevex.Voices.Dictionary.Mute;

namespace JukeDoX4.Tests.Modules;

/// <summary>
/// A dictionary screen's editing context over the user dictionary as the voices module registers
/// it: the screen edits through the context's store and never saves.
/// </summary>
public sealed class DictionaryEditorContextTests : IDisposable
{
    /// <summary>
    /// Each test instance gets its own directory, so the setting file and SQLite database never
    /// collide between tests; Dispose removes it recursively.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory("jukedox4-dictionary-").FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    [Fact]
    public async Task A_word_added_on_a_dictionary_screen_reaches_the_reading_when_the_screen_closes()
    {
        var container = new DryIocContainerExtension();
        container.ConfigureJsonOption(Path.Combine(_dir, "setting.json"));
        container.RegisterJsonOption<VoiceDictionarySqLiteOption, VoiceDictionarySqLiteOptionOwner>();
        container.RegisterSingleton<IVoiceDapperConfigurator, SqliteDapperConfigurator>();
        container.RegisterSingletonEx<VoiceDapperDataStoreProvider, IVoiceDictionaryDataStoreProvider>();
        container.RegisterSingletonEx<MuteDapperTableConfigurator, IVoiceDapperModelBuilder>();
        container.RegisterSingletonEx<MuteDataStoreProvider, MuteDataStoreProvider, IVoiceDataStoreEventHandler>();
        // The option is assigned after all registrations and before any store is opened, so every
        // later Open uses this database file.
        container.Resolve<VoiceDictionarySqLiteOptionOwner>().CurrentValue = new VoiceDictionarySqLiteOption { SqLiteDatabaseFile = new SpecialPath(SpecialDirectory.None, Path.Combine(_dir, "dictionary.sqlite")) };
        // The schema is created through a separate store that is disposed at once; the context
        // below then starts from an existing, empty dictionary.
        using (var store = container.Resolve<IVoiceDictionaryDataStoreProvider>().Open(true))
        {
            store.Current.Initialize();
        }

        // The container is passed as the IServiceProvider, so the context resolves the same
        // singletons the test registered.
        var context = new DictionaryEditorContext("静か", null, (IServiceProvider)container);
        // The editor's entry is built from the context's Word, which here is the "静か" given above.
        var editor = new DataStoreEditor<MuteEntry, MuteEntryEditor>(context.VoiceDictionaryDataProvider.Value, new MuteEntryEditor(context.Word.Value));
        editor.Upsert();
        // Closing the screen disposes its view model with the editor first, then the context.
        editor.Dispose();
        await context.DisposeAsync();

        // Exactly one entry, "静か", must exist; a second save or a missed one would change the
        // list.
        Assert.Equal(["静か"], container.Resolve<MuteDataStoreProvider>().GetEntries(null).Select(x => x.Word));
    }
}
