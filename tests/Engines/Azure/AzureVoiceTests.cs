/*
 * Runs the Azure voice code against a local AzureSpeechServer that checks the key and returns
 * audio of a fixed length per character. Start builds a container with the program's reading
 * registrations, the test's grade provider and lock, and a profile that points at the server, then
 * builds the synthesizer. Tests set the grade before Start, wait for the voice system to report it
 * is available, read text through ReadingBuilder and compare the summed wave lengths with
 * BytesPerCharacter. Other tests call the profiles directly, or check that a locked grade gives
 * empty audio without any synthesis and that a grade bought while running makes the voices
 * available.
 */
using System.Reactive.Linq;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Prism.DryIoc;
using Prism.Ioc;
using Reactive.Bindings;
using Cydevex.Extensions.Authentication;
using Cydevex.Extensions.Ioc;
using Cydevex.Extensions.Options;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.WPF.Prism.Ioc;
using Cydevex.JukeDoX4.Authentication.Types;
using Cydevex.Voices;
using Cydevex.Voices.Azure;
using Cydevex.Voices.Azure.Cloud.Profiles;
using Cydevex.Voices.Azure.Cloud.Profiles.Managed;
using Cydevex.Voices.Azure.Setting;
using Cydevex.Voices.Azure.Synthesize;
using Cydevex.Voices.Azure.Voice;
using Cydevex.Voices.Dictionary.Mute;
using Cydevex.Voices.Dictionary.Sapi;
using Cydevex.Voices.Playback;
using Cydevex.Voices.Setting;
using Cydevex.Voices.Tags;
using Cydevex.Voices.TokenHandlers;
using AzureSpeech.Server;

namespace JukeDoX4.Tests.Engines;

/// <summary>
/// The test's own product grade; the lock maps it as the program's Azure lock does.
/// </summary>
internal sealed class TestGradeProvider(Grade grade) : IProductGradeProvider<Grade>
{
    /// <summary>
    /// The grade is settable by the test, and GradeAzureFunctionLock follows each change.
    /// </summary>
    public ReactivePropertySlim<Grade> Grade { get; } = new(grade);

    public IReadOnlyReactiveProperty<Grade> ProductGrade => Grade;
}

/// <summary>
/// Makes Azure available only when the grade's FunctionVoiceAzure flag is set. It starts from the
/// current grade and follows later changes, and Enabled is the same property as Available.
/// </summary>
internal sealed class GradeAzureFunctionLock : IAzureFunctionLock
{
    public GradeAzureFunctionLock(IProductGradeProvider<Grade> gradeProvider)
    {
        Available = gradeProvider.ProductGrade.Select(x => x.FunctionVoiceAzure).ToReadOnlyReactivePropertySlim(gradeProvider.ProductGrade.Value.FunctionVoiceAzure);
    }

    public IReadOnlyReactiveProperty<bool> Available { get; }

    public IReadOnlyReactiveProperty<bool> Enabled => Available;
}

public sealed class AzureVoiceTests : IDisposable
{
    /// <summary>
    /// The server and the profiles share this key, so the server's key check accepts the profiles'
    /// calls.
    /// </summary>
    private const string Key = "azure-speech-test-key";
    private const string Riff = "riff-24khz-16bit-mono-pcm";

    /// <summary>
    /// The stand-in speaks 80 ms per character at 24 kHz, 16-bit mono.
    /// </summary>
    private const int BytesPerCharacter = 3840;

    /// <summary>
    /// The grade is Free with only FunctionVoiceAzure switched on, so a passing test needs nothing
    /// beyond the Azure function.
    /// </summary>
    private static readonly Grade PaidGrade = Grade.Free with { FunctionVoiceAzure = true };

    /// <summary>
    /// Each instance gets a new, uniquely named folder, which Dispose deletes.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory("jukedox4-azure-").FullName;
    private readonly AzureSpeechServer _server = new(Key);
    private readonly HttpClient _httpClient = new();
    private readonly TestGradeProvider _grades = new(Grade.Free);

    public AzureVoiceTests()
    {
        _server.Start();
    }

    public void Dispose()
    {
        _server.Dispose();
        _httpClient.Dispose();
        Directory.Delete(_dir, true);
    }

    /// <summary>
    /// The key is stored in its encrypted form, as a profile holds it.
    /// </summary>
    private AzureVoiceCloudProfile Profile() => new("test", _server.AccessTokenEndPoint, _server.ListVoicesEndPoint, _server.SynthesizeEndPoint, AzureVoiceCloudProfile.Encrypt(Key));

    /// <summary>
    /// What the program's start registers for reading with Azure, with the test's grade, a setting
    /// file in a temporary folder and the stand-in's endpoints in the selected profile.
    /// </summary>
    private DryIocContainerExtension Start()
    {
        var container = new DryIocContainerExtension();
        container.ServiceCollection(services =>
        {
            // Settings go to a file in the test's own folder, so nothing is shared with other
            // tests.
            services.AddSingleton(new JsonSettingRegistry(Path.Combine(_dir, "setting.json"), new JsonSerializerOptions()));
            services.AddSingleton<IProductGradeProvider<Grade>>(_grades);
            services.AddSingleton<IAzureFunctionLock, GradeAzureFunctionLock>();
            services.AddSingleton(_httpClient);
            services.AddSingleton<ITagFunctionLock, DefaultTagFunctionLock>();
            services.AddJsonOption<VoiceOption, VoiceOptionOwner>();
            services.AddSingleton<SapiDataStoreProvider>();
            services.AddSingleton<MuteDataStoreProvider>();
            services.AddSingleton<LanguageVoiceProvider>();
            services.AddSingleton<CompositeVoiceRegistry>();
            services.AddSingletonMany<TagSvChange, ITag>();
            services.AddSingletonMany<TagSVS, ITag>();
            services.AddSingletonMany<TagSVV, ITag>();
            services.AddSingleton<ITagRegistry, TagRegistry>();
            services.AddSingleton<ReadingTokenizer>();
            services.AddSingleton<ITokenHandlerRegistry, TokenHandlerRegistry>();
            services.AddSingleton<ReadingBuilder>();
            services.AddAzureVoice();
        });

        // The profile is in the list before the engine is built, as when it is read from the
        // profiles file at start.
        container.Resolve<AzureVoiceConfigurationOwner>().Format = Riff;
        var profiles = container.Resolve<AzureVoiceCloudProfiles>();
        var profile = Profile();
        profiles.Profiles.Add(profile);
        profiles.SelectedProfile.Value = profile;
        // The synthesizer is resolved last, so it is built after the format and the selected
        // profile are set. The result is discarded because only its creation matters here.
        _ = container.Resolve<AzureSynthesizer>();
        return container;
    }

    private static async Task WaitUntil(Func<bool> condition)
    {
        // Polls every 50 ms for at most 200 tries, about 10 seconds, then asserts once more so
        // that a timeout fails the test.
        for (var i = 0; i < 200 && !condition(); i++)
        {
            await Task.Delay(50);
        }

        Assert.True(condition());
    }

    private static async Task<long> ReadAsync(DryIocContainerExtension container, string text, TokenHandlerState state)
    {
        long length = 0;
        await foreach (var audio in container.Resolve<ReadingBuilder>().Run(new(text), state, CancellationToken.None))
        {
            // Each audio part gets 10 seconds to give its stream, and the lengths of all parts the
            // reading yields are added up.
            await using var wave = await audio.GetWaveStream(CancellationToken.None).WaitAsync(TimeSpan.FromSeconds(10));
            length += wave.Length;
        }

        return length;
    }

    [Fact]
    public async Task ProfileListsVoicesAndPassesTheAvailabilityTest()
    {
        var profile = Profile();

        using var voices = await profile.ListVoicesAsync(_httpClient, CancellationToken.None);
        // The availability check runs with the RIFF format, and its Status is shown if the assert
        // fails.
        var availability = await profile.GetAvailability(_httpClient, new AzureVoiceConfiguration { Format = Riff }, CancellationToken.None);

        Assert.True(voices.Succeed);
        Assert.Contains(voices.Voices, x => x.AzureVoiceValue.ShortName == "ja-JP-NanamiNeural" && x.Language.LanguageEquals("ja"));
        Assert.True(availability.Available, availability.Status);
    }

    [Fact]
    public async Task ManagedProfileSendsItsUserKeyAndTestsWithSsml()
    {
        // The managed profile sends its plain user key to the server's managed endpoint rather
        // than an encrypted key.
        var profile = new ManagedAzureVoiceCloudProfile { Name = "managed", EndPoint = _server.ManagedEndPoint, UserKey = Key };

        var availability = await profile.GetAvailability(_httpClient, new AzureVoiceConfiguration { Format = Riff }, CancellationToken.None);

        Assert.True(availability.Available, availability.Status);
    }

    [Fact]
    public async Task ReadsJapaneseTextWithAudioLengthFollowingTheText()
    {
        _grades.Grade.Value = PaidGrade;
        var container = Start();
        await WaitUntil(() => container.Resolve<AzureVoiceSystem>().Available.Value);

        var length = await ReadAsync(container, "今日は良い天気です。", new TokenHandlerState());

        // The text has ten characters, full stop included, and each takes 0.08 s × 24,000 samples
        // × 2 bytes = 3840 bytes, so the total is 38,400 bytes.
        Assert.Equal(10 * BytesPerCharacter, length);
    }

    [Fact]
    public async Task TagsSwitchVoiceAndSpeedInTheMiddleOfTheText()
    {
        _grades.Grade.Value = PaidGrade;
        var container = Start();
        await WaitUntil(() => container.Resolve<AzureVoiceSystem>().Available.Value);
        var state = new TokenHandlerState();

        // <SVS20> is x-fast, which the stand-in speaks at twice the speed.
        var length = await ReadAsync(container, "こんにちは<SVKeita><SVS20>こんにちは", state);

        // The first こんにちは is five characters at normal speed, 19,200 bytes. The second runs at
        // double speed, 9,600 bytes, for 28,800 in all. The state still holds the voice chosen by
        // <SVKeita> after the reading ends.
        Assert.Equal(5 * BytesPerCharacter + 5 * BytesPerCharacter / 2, length);
        Assert.Equal("ja-JP-KeitaNeural", (state.GetIVoice() as AzureVoice)?.AzureVoiceValue.ShortName);
    }

    [Fact]
    public async Task LockedGradeReturnsEmptyAudioWithoutCallingTheService()
    {
        // Start runs with the initial Free grade, so the lock reports Azure as unavailable.
        var container = Start();
        var handler = container.Resolve<AzureTokenHandler>();

        // Starting at -1 proves that at least one audio part was yielded, since the assert needs
        // the length to become 0.
        long length = -1;
        await foreach (var audio in handler.Handle(new[] { new ReadingToken("こんにちは") }, new TokenHandlerState(), CancellationToken.None))
        {
            await using var wave = await audio.GetWaveStream(CancellationToken.None).WaitAsync(TimeSpan.FromSeconds(10));
            length = wave.Length;
        }

        Assert.Equal(0, length);
        Assert.Equal(0, _server.SynthesisCount);
        Assert.Equal("この製品グレードではサポートされていません。", container.Resolve<AzureVoiceSystem>().Status.Value);
    }

    [Fact]
    public async Task GradeBoughtWhileRunningMakesTheVoicesAvailable()
    {
        var container = Start();
        var voiceSystem = container.Resolve<AzureVoiceSystem>();
        // The test waits for the locked status first, so the grade change below happens while
        // running, not as the starting state.
        await WaitUntil(() => voiceSystem.Status.Value == "この製品グレードではサポートされていません。");

        _grades.Grade.Value = PaidGrade;

        await WaitUntil(() => voiceSystem.Available.Value);
        // Becoming available also fills the voice list from the server.
        Assert.NotEmpty(voiceSystem.AzureVoices.Value);
    }
}
