/*
 * Sets up a DryIoc container for each test with the HitVoice registrations, grade-driven V3 and V4
 * locks, and a V4 engine config pointing at HitVoice.dll under the base directory. The tests then
 * check reading lengths, tag switching, user and symbol dictionaries, test play and grade gating.
 * Start writes two empty .pcx files into a HitVoiceV4 data folder and sets the config only after
 * the services are registered. The dictionary tests open a SQLite store that receives the
 * container's event handlers, and they go through ImportAsync, which imports with the dialog's
 * default actions. Expected audio is counted in moras: 5292 bytes each at speed 5 and 3780 at
 * speed 9, plus 17640 bytes of end pause per text.
 */
using System.Reactive.Linq;
using System.Text.Json;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Prism.DryIoc;
using Prism.Ioc;
using Reactive.Bindings;
using NAudio.Wave;
using Cydevex.Extensions.Audio.Player;
using Cydevex.Extensions.Authentication;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.Ioc;
using Cydevex.Extensions.Location;
using Cydevex.Extensions.Options;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.WPF.Prism.Ioc;
using Cydevex.JukeDoX4.Voices.HitVoice;
using Cydevex.JukeDoX4.Voices.HitVoice.Dictionary;
using Cydevex.JukeDoX4.Authentication.Types;
using Cydevex.Voices;
using Cydevex.Voices.Dictionary;
using Cydevex.Voices.Dictionary.Dapper;
using Cydevex.Voices.Dictionary.Import;
using Cydevex.Voices.Dictionary.Mute;
using Cydevex.Voices.Dictionary.Sapi;
using Cydevex.Voices.HitVoice;
using Cydevex.Voices.HitVoice.Dictionary;
using Cydevex.Voices.HitVoice.Playback;
using Cydevex.Voices.HitVoice.PInvoke;
using Cydevex.Voices.HitVoice.Setting;
using Cydevex.Voices.HitVoice.Settings;
using Cydevex.Voices.HitVoice.Symbol;
using Cydevex.Voices.HitVoice.Tags;
using Cydevex.Voices.HitVoice.V3;
using Cydevex.Voices.HitVoice.V4;
using Cydevex.Voices.Playback;
using Cydevex.Voices.Setting;
using Cydevex.Voices.Synthesize;
using Cydevex.Voices.Tags;
using Cydevex.Voices.TokenHandlers;
using JukeDoX4.Tests.FileList;
using JukeDoX4.Tests.Voices;

namespace JukeDoX4.Tests.Engines;

/// <summary>
/// Reads HitVoice V4 through the program's own classes and the engine stand-in built from
/// stubs/HitVoiceEngine (voice/HitVoiceV4/HitVoice.dll next to the tests). The stand-in is one
/// engine per process, as the real library is, so these tests run one after another.
/// </summary>
public sealed class HitVoiceEngineTests : IDisposable
{
    /// <summary>
    /// The stand-in speaks one mora in 0.12 s × 10 / (5 + speed) at 22050 Hz, 16-bit mono, and ends
    /// each text with the end pause (4 tenths of a second by default).
    /// </summary>
    private static int BytesPerMora(int speed) => 2 * (int)(22050 * 0.12 * 10.0 / (5 + speed));

    /// <summary>
    /// 2 × (int)(22050 × 0.4) = 17640 bytes, counted once per read or played text.
    /// </summary>
    private const int EndPauseBytes = 2 * (int)(22050 * 0.4);

    /// <summary>
    /// Value 2 is the one V4Lock maps to Use; only the V4 value is changed from Grade.Free.
    /// </summary>
    private static readonly Grade V4Grade = Grade.Free with { FunctionVoiceHitvoiceV4 = 2 };

    private sealed class Grades(Grade grade) : IProductGradeProvider<Grade>
    {
        public IReadOnlyReactiveProperty<Grade> ProductGrade { get; } = new ReactivePropertySlim<Grade>(grade);
    }

    /// <summary>
    /// The locks map the grade as the host's HitVoice locks do: 2 uses the engine, 10 restricts V3,
    /// anything else leaves it off.
    /// </summary>
    private sealed class V3Lock(IProductGradeProvider<Grade> grades) : IHitVoiceV3FunctionLock
    {
        /// <summary>
        /// Grade value 2 maps to Use, 10 to Restrict, and any other value to Disable.
        /// </summary>
        public IReadOnlyReactiveProperty<HitVoiceV3UseMode> VoiceMode { get; } = grades.ProductGrade
            .Select(x => x.FunctionVoiceHitvoiceV3 switch { 2 => HitVoiceV3UseMode.Use, 10 => HitVoiceV3UseMode.Restrict, _ => HitVoiceV3UseMode.Disable })
            .ToReadOnlyReactivePropertySlim();

        public IReadOnlyReactiveProperty<bool> Available => VoiceMode.Select(x => x != HitVoiceV3UseMode.Disable).ToReadOnlyReactivePropertySlim();
    }

    private sealed class V4Lock(IProductGradeProvider<Grade> grades) : IHitVoiceV4FunctionLock
    {
        /// <summary>
        /// Only 2 maps to Use. V4Grade therefore gives Use, and Grade.Free, as the last test shows,
        /// gives Disable.
        /// </summary>
        public IReadOnlyReactiveProperty<HitVoiceV4UseMode> VoiceMode { get; } = grades.ProductGrade
            .Select(x => x.FunctionVoiceHitvoiceV4 == 2 ? HitVoiceV4UseMode.Use : HitVoiceV4UseMode.Disable)
            .ToReadOnlyReactivePropertySlim();

        public IReadOnlyReactiveProperty<bool> Available => VoiceMode.Select(x => x != HitVoiceV4UseMode.Disable).ToReadOnlyReactivePropertySlim();
    }

    /// <summary>
    /// Both config owners are built on the JsonSettingRegistry that Start registers.
    /// </summary>
    private sealed class V3ConfigOwner(JsonSettingRegistry registry) : OptionsOwner<HitVoiceV3EngineConfig>(registry);

    private sealed class V4ConfigOwner(JsonSettingRegistry registry) : OptionsOwner<HitVoiceV4EngineConfig>(registry);

    private sealed class Database(string path) : IVoiceDapperConfigurator
    {
        public SqliteConnection Open()
        {
            // Pooling is off, so a disposed connection leaves the SQLite file closed before
            // Dispose deletes the folder.
            var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ConnectionString);
            connection.Open();
            return connection;
        }
    }

    /// <summary>
    /// The sound card of a test play: it takes each piece of audio whole and counts its bytes.
    /// </summary>
    private sealed class Speaker : ISimplePlayer
    {
        /// <summary>
        /// A field so that Interlocked.Add can take it by ref; this keeps the count whole if pieces
        /// are played on different threads.
        /// </summary>
        public long Played;

        public async ValueTask PlayAsync(WaveStream waveStream, CancellationToken token)
        {
            var audio = new MemoryStream();
            // Copying the whole stream reads every byte the WaveStream gives, so Played totals the
            // audio bytes the tests compare with the mora arithmetic.
            await waveStream.CopyToAsync(audio, token);
            Interlocked.Add(ref Played, audio.Length);
        }
    }

    private readonly string _dir = Directory.CreateTempSubdirectory("jukedox4-hitvoice-").FullName;
    private readonly List<DryIocContainerExtension> _containers = [];

    public void Dispose()
    {
        foreach (var container in _containers)
        {
            // Resolve gives the singleton the test used. The V3 and V4 synthesizers are disposed
            // before the engine, and either may be null when the grade left it off.
            var engine = container.Resolve<PInvokeHitVoiceSynthesizeEngine>();
            engine.V3Synthesizer.Value?.Dispose();
            engine.V4Synthesizer.Value?.Dispose();
            engine.Dispose();
        }

        Directory.Delete(_dir, true);
    }

    /// <summary>
    /// What the start registers for HitVoice, with the V4 engine and a data folder holding the two
    /// V4 voice files in the engine settings.
    /// </summary>
    private DryIocContainerExtension Start(Grade grade)
    {
        // The data folder and its two empty pcx files are written on every call; a second Start in
        // the same test reuses them.
        var data = Directory.CreateDirectory(Path.Combine(_dir, "HitVoiceV4")).FullName;
        File.WriteAllBytes(Path.Combine(data, "hvdata0.pcx"), []);
        File.WriteAllBytes(Path.Combine(data, "hvdata1.pcx"), []);

        var container = new DryIocContainerExtension();
        container.ServiceCollection(services =>
        {
            services.AddSingleton(new JsonSettingRegistry(Path.Combine(_dir, "setting.json"), new JsonSerializerOptions()));
            services.AddSingleton<IProductGradeProvider<Grade>>(new Grades(grade));
            services.AddSingleton<IHitVoiceV3FunctionLock, V3Lock>();
            services.AddSingleton<IHitVoiceV4FunctionLock, V4Lock>();
            services.AddSingleton<ITagFunctionLock, DefaultTagFunctionLock>();
            services.AddJsonOption<VoiceOption, VoiceOptionOwner>();
            services.AddJsonOption<HitVoiceV3EngineConfig, V3ConfigOwner>();
            services.AddJsonOption<HitVoiceV4EngineConfig, V4ConfigOwner>();
            services.AddJsonOption<HitVoiceSetting, HitVoiceSettingOwner>();
            services.AddSingleton<SapiDataStoreProvider>();
            services.AddSingleton<MuteDataStoreProvider>();
            services.AddSingletonMany<HitVoiceDataStoreProvider, IHitVoiceDictionaryProvider, IVoiceDataStoreEventHandler>();
            services.AddSingleton<LanguageVoiceProvider>();
            services.AddSingletonMany<HitVoiceVoiceProvider, IVoiceProvider>();
            services.AddSingleton<CompositeVoiceRegistry>();
            services.AddSingletonMany<PInvokeHitVoiceSynthesizeEngine, IHitVoiceSynthesizeEngine>();
            services.AddSingleton<HitVoiceSynthesizeSystem>();
            services.AddSingleton<HitVoiceSynthesizer>();
            services.AddSingletonMany<HitVoiceTokenHandler, ITokenHandler>();
            services.AddSingletonMany<TagSvChange, ITag>();
            services.AddSingletonMany<TagVK, ITag>();
            services.AddSingletonMany<TagVS, ITag>();
            services.AddSingletonMany<TagSym, ITag>();
            services.AddSingleton<ITagRegistry, TagRegistry>();
            services.AddSingleton<ReadingTokenizer>();
            services.AddSingleton<ITokenHandlerRegistry, TokenHandlerRegistry>();
            services.AddSingleton<ReadingBuilder>();
        });
        // Set after registration so that the owner resolves. V4DllPath is the library under the
        // base directory, and V4VoicePath is the folder of pcx files.
        container.Resolve<V4ConfigOwner>().CurrentValue = new HitVoiceV4EngineConfig
        {
            V4DllPath = new SpecialPath(Path.Combine(AppContext.BaseDirectory, "voice", "HitVoiceV4", "HitVoice.dll")),
            V4VoicePath = new SpecialPath(data),
        };
        _containers.Add(container);
        return container;
    }

    private VoiceDapperDataStore OpenStore(DryIocContainerExtension container)
    {
        // Two configurators are given, and the tests use this one store for both HitVoiceEntry and
        // HitVoiceSymEntry. The event handlers are the container's, with HitVoiceDataStoreProvider
        // among them.
        var store = new VoiceDapperDataStore(new Database(Path.Combine(_dir, "dictionary.sqlite")),
            [new HitDapperTableConfigurator(), new HitVoiceSymbolDapperModelBuilder()], container.Resolve<IReadOnlyList<IVoiceDataStoreEventHandler>>());
        store.Initialize();
        return store;
    }

    /// <summary>
    /// What a dictionary screen's import command does: the store holds one entry, a file is read and
    /// converted, the actions are the defaults the dialog offers, and the import is saved.
    /// </summary>
    private async Task<ImportAction[]> ImportAsync<T>(IDataStore store, T existing, IDictionaryImportService service, params string[] lines)
        where T : class, IDataStoreItem
    {
        // The existing entry is saved first so that the first imported line can clash with it.
        store.Upsert(existing);
        store.SaveChanges();
        var file = Path.Combine(_dir, "import.txt");
        // Each string becomes one line of import.txt, which is read by the reader shared with the
        // user dictionary tests.
        File.WriteAllLines(file, lines);

        var imports = await service.Convert(await UserDictionaryTests.Reader.ReadFile(file, CancellationToken.None), CancellationToken.None).ToArrayAsync();
        // Import runs with the actions Convert chose, left untouched, and SaveChanges makes the
        // result visible to GetLatest. The returned array lists those actions in line order.
        await service.Import(imports, CancellationToken.None);
        store.SaveChanges();
        return [.. imports.Select(x => x.ImportAction)];
    }

    private static async Task<byte[]> ReadAsync(DryIocContainerExtension container, string text, TokenHandlerState state)
    {
        // Audio pieces are concatenated in yield order; the state passed in keeps whatever the
        // tags set.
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
        var container = Start(V4Grade);

        var audio = await ReadAsync(container, "こんにちは、良い天気です", new TokenHandlerState());

        // V4Grade makes the provider list exactly two voices, in this order.
        Assert.Equal(["ユウカ", "ケイスケ"], container.Resolve<HitVoiceVoiceProvider>().HitVoiceInfos.Value.Select(x => x.Name));
        // Eleven characters; "、" is no pause delimiter in the default setting.
        Assert.Equal(11 * BytesPerMora(5) + EndPauseBytes, audio.Length);
    }

    [Fact]
    public async Task TagsSwitchVoiceAndSpeedInTheMiddleOfTheText()
    {
        var container = Start(V4Grade);
        var state = new TokenHandlerState();

        // The plain read also ends with an end pause, so only its first five moras are compared
        // below.
        var plain = await ReadAsync(container, "あいうえお", new TokenHandlerState());
        var switched = await ReadAsync(container, "あいうえお<SVケイスケ>あいうえお<VS9>あいうえお", state);

        // Two runs at speed 5, one at speed 9 and one end pause: 10 × 5292 + 5 × 3780 + 17640 =
        // 89460.
        Assert.Equal(10 * BytesPerMora(5) + 5 * BytesPerMora(9) + EndPauseBytes, switched.Length);
        Assert.Equal("ケイスケ", (state.GetIVoice() as HitVoiceInfo)?.Name);
        // The second run is spoken by the other voice, so its samples differ from the first.
        var length = 5 * BytesPerMora(5);
        // The slice of switched starts after the first run, 26460 bytes in; the slice of plain
        // leaves out plain's end pause.
        Assert.NotEqual(plain.AsSpan(0, length).ToArray(), switched.AsSpan(length, length).ToArray());
    }

    [Fact]
    public async Task UserDictionaryWordsAreRegisteredListedConvertedAndDeleted()
    {
        var container = Start(V4Grade);
        var engine = container.Resolve<IHitVoiceSynthesizeEngine>();
        using var store = OpenStore(container);
        // The reading marks its accent with a full-width apostrophe; the symbol expected below
        // carries it as a half-width ' instead.
        var entry = new HitVoiceEntry("日立", "ヒタ’チ", HitVoiceHinshi.固有名詞);

        store.Set<HitVoiceEntry>().Upsert(entry);
        store.SaveChanges();
        // Converted after SaveChanges. The expected symbol contains the word's reading, and
        // HitVoiceSymbolHelper.Validate reports nothing for it.
        var symbol = await engine.ConvertToSymbolAsync("日立です。", CancellationToken.None);

        Assert.Equal([entry], store.Set<HitVoiceEntry>().GetLatest());
        Assert.Equal("ﾋﾀ'ﾁﾃﾞｽ.", symbol);
        Assert.Empty(HitVoiceSymbolHelper.Validate(symbol));

        store.Set<HitVoiceEntry>().Remove(entry);
        store.SaveChanges();

        Assert.Empty(store.Set<HitVoiceEntry>().GetLatest());
        // With the entry removed, the symbol for the same text no longer contains the word's
        // reading.
        Assert.Equal("ﾃﾞｽ.", await engine.ConvertToSymbolAsync("日立です。", CancellationToken.None));
    }

    [Fact]
    public async Task UserDictionaryTestPlayReadsTheFullWidthReadingAsSymbols()
    {
        var container = Start(V4Grade);
        var speaker = new Speaker();
        // Registered before HitVoiceTestPlay is resolved, so the test play plays into the counting
        // Speaker.
        container.RegisterInstance<ISimplePlayer>(speaker);
        container.RegisterSingleton<SimpleSynthesizer>();
        container.RegisterSingleton<HitVoiceTestPlay>();
        var testPlay = container.Resolve<HitVoiceTestPlay>();
        // Playing starts only once the test play reports that it can play symbols.
        await FileListHost.WaitUntil(() => testPlay.CanTestPlaySymbol.Value);

        // The user dictionary screen plays the reading of the entry being edited.
        testPlay.TestPlaySymbol("ヒタ’チ");
        // Waiting again lets the play finish before Played is read.
        await FileListHost.WaitUntil(() => testPlay.CanTestPlaySymbol.Value);

        // Three moras and the sentence end.
        Assert.Equal(4 * BytesPerMora(5) + EndPauseBytes, speaker.Played);
    }

    [Fact]
    public async Task UserDictionaryImportReplacesAClashingWordAddsANewOneAndLeavesAConvertedOne()
    {
        using var store = OpenStore(Start(V4Grade));

        // The clashing 日立 line defaults to Upsert and replaces the stored reading. 新語 is new and
        // defaults to Safe. 端末 has only two fields and defaults to None, so it is not stored.
        var actions = await ImportAsync(store, new HitVoiceEntry("日立", "ヒタ’チ", HitVoiceHinshi.固有名詞), new HitVoiceDictionaryImportService(store),
            "日立,ヒ’タチ,固有名詞,0000000,", "新語,シ’ンゴ,普通名詞,1000000,", "端末,タンマツ");

        Assert.Equal([ImportAction.Upsert, ImportAction.Safe, ImportAction.None], actions);
        // The seven option digits 1000000 become WordOption(1, 0, 0, 0, 0, 0, 0); ordinal order
        // puts 新 (U+65B0) before 日 (U+65E5).
        Assert.Equal([new HitVoiceEntry("新語", "シ’ンゴ", HitVoiceHinshi.普通名詞, new WordOption(1, 0, 0, 0, 0, 0, 0)), new HitVoiceEntry("日立", "ヒ’タチ", HitVoiceHinshi.固有名詞)],
            store.Set<HitVoiceEntry>().GetLatest().OrderBy(x => x.Word, StringComparer.Ordinal));
    }

    [Fact]
    public async Task SymbolDictionaryImportRenamesAClashingWordAndTurnsReadingsIntoSymbols()
    {
        var container = Start(V4Grade);
        using var store = OpenStore(container);

        // A comma file holds readings only: valid notation is kept, a kana reading goes through the engine.
        var actions = await ImportAsync(store, new HitVoiceSymEntry("日立", "ﾋﾀ'ﾁ."), new HitVoiceSymDictionaryImportService(store, container.Resolve<HitVoiceSynthesizeSystem>()),
            "日立,ひたちです。", "新語,ｼﾝｺﾞ.");

        // Here a clash defaults to Safe and the new word to Upsert. So 日立 is stored again as 日立＿１,
        // holding the engine's symbol for ひたちです。, and 新語 keeps its notation as given.
        Assert.Equal([ImportAction.Safe, ImportAction.Upsert], actions);
        Assert.Equal([("新語", "ｼﾝｺﾞ."), ("日立", "ﾋﾀ'ﾁ."), ("日立＿１", "ﾋﾀﾁﾃﾞｽ.")],
            store.Set<HitVoiceSymEntry>().GetLatest().OrderBy(x => x.Word, StringComparer.Ordinal).Select(x => (x.Word, x.Sym)));
    }

    [Fact]
    public async Task GradeWithoutHitVoiceLoadsNoEngine()
    {
        // Grade.Free makes V4Lock report Disable. The engine is then unavailable, no V4
        // synthesizer exists, no voices are listed and symbol conversion returns null.
        var container = Start(Grade.Free);
        var engine = container.Resolve<PInvokeHitVoiceSynthesizeEngine>();

        Assert.False(engine.Available.Value);
        Assert.Null(engine.V4Synthesizer.Value);
        Assert.Empty(container.Resolve<HitVoiceVoiceProvider>().HitVoiceInfos.Value);
        Assert.Null(await engine.ConvertToSymbolAsync("こんにちは", CancellationToken.None));
    }
}
