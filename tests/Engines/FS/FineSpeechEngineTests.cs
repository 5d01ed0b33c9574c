/*
 * Builds a DryIoc container for each test with the FineSpeech registrations and points the engine
 * option at the AFS3AT3.DLL under the test's base directory. Text is then driven through
 * ReadingBuilder, and entries through a SQLite dictionary store, to check audio lengths, voice and
 * speed tags, grade gating, user dictionary sync and import. xUnit makes a new instance per test,
 * so each test has its own temporary folder holding setting.json and dictionary.sqlite. Every
 * container is kept in _containers so Dispose can release its FsVoiceSynthesizeSystem before the
 * folder is deleted. Expected lengths come from BytesPerCharacter: at speed 5 it is 2 ×
 * (int)(22050 × 0.12 × 10 / 10) = 2 × 2646 = 5292 bytes per character.
 */
using System.Reactive.Linq;
using System.Text.Json;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Prism.DryIoc;
using Prism.Ioc;
using Reactive.Bindings;
using Cydevex.Extensions.Authentication;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.Ioc;
using Cydevex.Extensions.Location;
using Cydevex.Extensions.Options;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.WPF.Prism.Ioc;
using Cydevex.JukeDoX4.Authentication.Types;
using Cydevex.Voices;
using Cydevex.Voices.Dictionary;
using Cydevex.Voices.Dictionary.Dapper;
using Cydevex.Voices.Dictionary.Import;
using Cydevex.Voices.Dictionary.Mute;
using Cydevex.Voices.Dictionary.Sapi;
using Cydevex.Voices.FS;
using Cydevex.Voices.FS.Auth;
using Cydevex.Voices.FS.Dictionary;
using Cydevex.Voices.FS.Setting;
using Cydevex.Voices.FS.Synthesize;
using Cydevex.Voices.FS.Tag;
using Cydevex.Voices.FS.Voice;
using Cydevex.Voices.Playback;
using Cydevex.Voices.Setting;
using Cydevex.Voices.Tags;
using Cydevex.Voices.TokenHandlers;
using JukeDoX4.Tests.Voices;

namespace JukeDoX4.Tests.Engines;

/// <summary>
/// Reads FineSpeech through the program's own classes and the engine stand-in built from
/// stubs/FineSpeechEngine (voice/fs/AFS3AT3.DLL next to the tests).
/// </summary>
public sealed class FineSpeechEngineTests : IDisposable
{
    /// <summary>
    /// The stand-in speaks one character in 0.12 s × 10 / (5 + speed) at 22050 Hz, 16-bit mono.
    /// </summary>
    private static int BytesPerCharacter(int speed) => 2 * (int)(22050 * 0.12 * 10.0 / (5 + speed));

    /// <summary>
    /// The use mode the host derives from the grade: every voice when FineSpeech is bought.
    /// </summary>
    private sealed class GradeUseMode : IFsVoiceUseMode
    {
        /// <summary>
        /// IsSupported starts from the grade's current FunctionVoiceFinespeech, so its Value is set
        /// before any push, and it follows later grade values. Checker is rebuilt from it: a bought
        /// grade yields a checker accepting every voice, and any other grade yields one rejecting
        /// all voices.
        /// </summary>
        public GradeUseMode(IProductGradeProvider<Grade> grades)
        {
            IsSupported = grades.ProductGrade.Select(x => x.FunctionVoiceFinespeech).ToReadOnlyReactivePropertySlim(grades.ProductGrade.Value.FunctionVoiceFinespeech);
            Checker = IsSupported.Select(CheckerFor).ToReadOnlyReactivePropertySlim(CheckerFor(IsSupported.Value));
            // The checker ignores the voice it is given; only the grade flag decides.
            static FsVoiceChecker CheckerFor(bool supported) => _ => supported;
        }

        public IReadOnlyReactiveProperty<bool> IsSupported { get; }

        public IReadOnlyReactiveProperty<FsVoiceChecker> Checker { get; }

        /// <summary>
        /// Available is the same property as IsSupported, not a separate flag.
        /// </summary>
        public IReadOnlyReactiveProperty<bool> Available => IsSupported;
    }

    private sealed class Grades(Grade grade) : IProductGradeProvider<Grade>
    {
        /// <summary>
        /// The grade is fixed for the container's life; nothing in these tests pushes a new value.
        /// </summary>
        public IReadOnlyReactiveProperty<Grade> ProductGrade { get; } = new ReactivePropertySlim<Grade>(grade);
    }

    private sealed class Database(string path) : IVoiceDapperConfigurator
    {
        public SqliteConnection Open()
        {
            // Pooling is off, so disposing a connection closes the SQLite file and leaves nothing
            // open when Dispose deletes the folder.
            var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ConnectionString);
            connection.Open();
            return connection;
        }
    }

    /// <summary>
    /// Holds setting.json, dictionary.sqlite, the dic voice folder and any import file written by a
    /// test.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory("jukedox4-fs-").FullName;
    private readonly List<DryIocContainerExtension> _containers = [];

    public void Dispose()
    {
        // Resolve returns the container's singleton, so this disposes the same
        // FsVoiceSynthesizeSystem the test used.
        foreach (var container in _containers) container.Resolve<FsVoiceSynthesizeSystem>().Dispose();
        Directory.Delete(_dir, true);
    }

    /// <summary>
    /// What the start registers for FineSpeech, with the engine and a voice folder of empty voice
    /// files in the settings; the use mode follows the test's grade.
    /// </summary>
    internal static void AddFineSpeech(IContainerExtension container, string folder, Grade grade)
    {
        // Writes an empty file for every template voice (the predicate accepts each one) plus
        // AFS3TL03.DIC and prdbdic3.bin, so each template has a file of its name in the folder.
        var voices = Directory.CreateDirectory(Path.Combine(folder, "dic")).FullName;
        foreach (var file in FsVoiceFactory.GetTemplates(_ => true).Select(x => x.FileName).Append("AFS3TL03.DIC").Append("prdbdic3.bin"))
            File.WriteAllBytes(Path.Combine(voices, file), []);
        // No JsonSettingRegistry is registered here; Start adds one before calling this method.
        container.ServiceCollection(services =>
        {
            services.AddSingleton<IProductGradeProvider<Grade>>(new Grades(grade));
            services.AddSingleton<IFsVoiceUseMode, GradeUseMode>();
            services.AddSingleton<ITagFunctionLock, DefaultTagFunctionLock>();
            services.AddJsonOption<VoiceOption, VoiceOptionOwner>();
            services.AddJsonOption<FsVoiceEngineOption, FsVoiceEngineOptionOwner>();
            services.AddJsonOption<FsSetting, FsSettingOwner>();
            services.AddSingleton<SapiDataStoreProvider>();
            services.AddSingleton<MuteDataStoreProvider>();
            services.AddSingletonMany<FineSpeechDataStoreProvider, IVoiceDataStoreEventHandler>();
            services.AddSingleton<LanguageVoiceProvider>();
            services.AddSingletonMany<FsVoiceProvider, IVoiceProvider>();
            services.AddSingleton<CompositeVoiceRegistry>();
            services.AddSingleton<FsVoiceSynthesizeSystem>();
            services.AddSingleton<FsVoiceSynthesizer>();
            services.AddSingletonMany<FsTokenHandler, ITokenHandler>();
            services.AddSingletonMany<TagSvChange, ITag>();
            services.AddSingletonMany<KindTag, ITag>();
            services.AddSingletonMany<SpeedTag, ITag>();
            services.AddSingleton<ITagRegistry, TagRegistry>();
            services.AddSingleton<ReadingTokenizer>();
            services.AddSingleton<ITokenHandlerRegistry, TokenHandlerRegistry>();
            services.AddSingleton<ReadingBuilder>();
        });
        // The engine option is set only after registration so that its owner can be resolved.
        // DllFile lies under the base directory, and VoiceDirectory is the dic folder filled
        // above.
        container.Resolve<FsVoiceEngineOptionOwner>().CurrentValue = new FsVoiceEngineOption
        {
            DllFile = new SpecialPath(Path.Combine(AppContext.BaseDirectory, "voice", "fs", "AFS3AT3.DLL")),
            VoiceDirectory = new SpecialPath(voices),
        };
    }

    private DryIocContainerExtension Start(Grade grade)
    {
        var container = new DryIocContainerExtension();
        // setting.json lives in the test folder, so every container a test starts shares it.
        container.ServiceCollection(services => services.AddSingleton(new JsonSettingRegistry(Path.Combine(_dir, "setting.json"), new JsonSerializerOptions())));
        AddFineSpeech(container, _dir, grade);
        // Tracked so that Dispose can release this container's synthesize system.
        _containers.Add(container);
        return container;
    }

    private VoiceDapperDataStore OpenStore(DryIocContainerExtension container)
    {
        // The container's IVoiceDataStoreEventHandler list is passed in, with
        // FineSpeechDataStoreProvider among the handlers. The dictionary test checks that saved
        // entries then appear in each wrapper. Initialize runs before the store is handed out.
        var store = new VoiceDapperDataStore(new Database(Path.Combine(_dir, "dictionary.sqlite")),
            [new FineSpeechDapperTableConfigurator()], container.Resolve<IReadOnlyList<IVoiceDataStoreEventHandler>>());
        store.Initialize();
        return store;
    }

    private static async Task<byte[]> ReadAsync(DryIocContainerExtension container, string text, TokenHandlerState state)
    {
        // Items are appended in the order ReadingBuilder yields them, so the result is the raw
        // concatenation of the pieces and its length is the sum the tests compute. The state
        // passed in is the one the tags change, so callers can inspect it afterwards.
        var audio = new MemoryStream();
        await foreach (var data in container.Resolve<ReadingBuilder>().Run(new(text), state, CancellationToken.None))
        {
            await using var wave = await data.GetWaveStream(CancellationToken.None);
            await wave.CopyToAsync(audio);
        }

        return audio.ToArray();
    }

    [Fact]
    public async Task ReadsJapaneseTextWithAudioLengthFollowingTheText()
    {
        // Grade.Free with FineSpeech bought, so GradeUseMode reports support.
        var container = Start(Grade.Free with { FunctionVoiceFinespeech = true });

        var audio = await ReadAsync(container, "今日は良い天気です。", new TokenHandlerState());

        Assert.True(container.Resolve<FsVoiceSynthesizeSystem>().Available.Value);
        // Ten characters, the full stop included, at speed 5: 10 × 5292 = 52920 bytes.
        Assert.Equal(10 * BytesPerCharacter(5), audio.Length);
    }

    [Fact]
    public async Task TagsSwitchVoiceAndSpeedInTheMiddleOfTheText()
    {
        var container = Start(Grade.Free with { FunctionVoiceFinespeech = true });
        // Only the tagged run gets this state, so its voice can be checked once the run ends.
        var state = new TokenHandlerState();

        var plain = await ReadAsync(container, "こんにちは", new TokenHandlerState());
        var switched = await ReadAsync(container, "こんにちは<種類さとし>こんにちは<速さ9>こんにちは", state);

        // The first two greetings are at speed 5 and the last at speed 9: 10 × 5292 + 5 × 3780 =
        // 71820, where 3780 = 2 × (26460 / 14).
        Assert.Equal(10 * BytesPerCharacter(5) + 5 * BytesPerCharacter(9), switched.Length);
        // The tag's voice stays in the state after the run.
        Assert.Equal("さとし", (state.GetIVoice() as FsVoice)?.Name);
        // The second greeting is spoken by the other voice, so its samples differ from the first.
        Assert.NotEqual(plain, switched.AsSpan(plain.Length, plain.Length).ToArray());
    }

    [Fact]
    public void GradeWithoutFineSpeechLoadsNoEngine()
    {
        // Without the FineSpeech flag the engine is unavailable, no voices are listed and the
        // status starts with the unsupported-grade message.
        var container = Start(Grade.Free);
        var system = container.Resolve<FsVoiceSynthesizeSystem>();

        Assert.False(system.Available.Value);
        Assert.Empty(system.FsVoices.Value);
        Assert.StartsWith("この製品グレードではサポートされていません。", system.Status.Value);
    }

    [Fact]
    public void UserDictionaryEntriesReachEveryVoiceAndLeaveWhenDeleted()
    {
        var container = Start(Grade.Free with { FunctionVoiceFinespeech = true });
        var system = container.Resolve<FsVoiceSynthesizeSystem>();
        using var store = OpenStore(container);
        // One proper-noun entry; the same value is compared against the store and against each
        // wrapper's in-memory words.
        var entry = new VoiceDictionaryEntry("日立", "ヒタチ", Cydevex.Voices.FS.Parameters.UserDicWordKind.ATTS_D_POS_KOYU_MEISI);

        store.Set<VoiceDictionaryEntry>().Upsert(entry);
        store.SaveChanges();

        Assert.Equal([entry], store.Set<VoiceDictionaryEntry>().GetLatest());
        // Every wrapper must hold exactly this entry after SaveChanges; GenVoiceDictionaryEntry
        // turns its in-memory word back into an entry for the comparison.
        Assert.All(system.Wrappers.Value, wrapper =>
            Assert.Equal([entry], wrapper.EnumWordsInMemory().Items.Select(x => x.Value.GenVoiceDictionaryEntry())));

        store.Set<VoiceDictionaryEntry>().Remove(entry);
        store.SaveChanges();

        Assert.Empty(store.Set<VoiceDictionaryEntry>().GetLatest());
        Assert.All(system.Wrappers.Value, wrapper => Assert.Empty(wrapper.EnumWordsInMemory().Items));
    }

    [Fact]
    public async Task ImportedFileAddsTheNewWordsAndRenamesTheClashingOne()
    {
        using var store = OpenStore(Start(Grade.Free with { FunctionVoiceFinespeech = true }));
        // The stored 日立 makes the first imported line clash.
        store.Upsert(new VoiceDictionaryEntry("日立", "ヒタチ", Cydevex.Voices.FS.Parameters.UserDicWordKind.ATTS_D_POS_KOYU_MEISI));
        store.SaveChanges();
        var file = Path.Combine(_dir, "words.json");
        File.WriteAllText(file, """
            [{"Word":"日立","Reading":"ヒタチセイサクショ","Kind":"ATTS_D_POS_KOYU_MEISI"},
             {"Word":"茨城","Reading":"イバラキ","Kind":"ATTS_D_POS_CHIMEI"},
             {"Word":"水戸","Reading":"ミト","Language":"ja"}]
            """);
        IDictionaryImportService service = new VoiceDictionaryImportService(store);

        // Default actions after conversion: the clashing 日立 gets Upsert, the new 茨城 gets Safe and
        // 水戸 gets None.
        var imports = await service.Convert(await UserDictionaryTests.Reader.ReadFile(file, CancellationToken.None), CancellationToken.None).ToArrayAsync();
        // A word without a FineSpeech kind is converted and waits for the user's choice.
        Assert.Equal([ImportAction.Upsert, ImportAction.Safe, ImportAction.None], imports.Select(x => x.ImportAction));
        Assert.Contains(ImportAction.Upsert, imports[2].AvailableActions);
        // Switching the clash to Safe keeps the old 日立 and adds the new reading under a renamed
        // word; switching 水戸 to Upsert adds it to the store.
        imports[0].ImportAction = ImportAction.Safe;
        imports[2].ImportAction = ImportAction.Upsert;
        await service.Import(imports, CancellationToken.None);
        store.SaveChanges();

        // Ordinal order puts 日立 before its renamed copy 日立＿１, and 水戸 (U+6C34) before 茨城 (U+8328).
        Assert.Equal([("日立", "ヒタチ"), ("日立＿１", "ヒタチセイサクショ"), ("水戸", "ミト"), ("茨城", "イバラキ")],
            store.Set<VoiceDictionaryEntry>().GetLatest().OrderBy(x => x.Word, StringComparer.Ordinal).Select(x => (x.Word, x.Reading)));
    }
}
