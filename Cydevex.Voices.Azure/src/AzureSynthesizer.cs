/*
 * Turns text segments into audio through a low-level Azure synthesizer that is rebuilt for each
 * selected profile. The constructor combines the selected profile with the function lock's Enabled
 * flag. Each change replaces LowLevelSynthesizer and starts an asynchronous availability check,
 * and a version counter lets only the newest check publish. Synthesize passes the segments lazily
 * through mute-word removal and then SAPI reading substitution, builds SSML from the result, and
 * hands it to the current low-level synthesizer with the writer and format channel. Subscriptions
 * and reactive properties are collected in _d, which is released on Dispose.
 */
using System.Buffers;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Primitives;
using NAudio.Wave;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.Voices.Azure.Cloud.Profiles;
using Cydevex.Voices.Azure.Setting;
using Cydevex.Voices.Azure.Synthesize;
using Cydevex.Voices.Dictionary.Mute;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Text.Tokenizers;
using Cydevex.Extensions.Threading;
using Cydevex.Voices.Azure.Voice;
using Cydevex.Voices.Dictionary.Sapi;
using Cydevex.Voices.Playback;

namespace Cydevex.Voices.Azure;

[Disposable("_d")]
public sealed class AzureSynthesizer : IDisposable
{
    private readonly AzureVoiceSystem _voiceSystem;
    private readonly SsmlBuilder _ssmlBuilder;
    private readonly SapiDataStoreProvider _sapiDataStoreProvider;
    private readonly MuteDataStoreProvider _muteDataStoreProvider;
    private readonly HttpClient _httpClient;
    /// <summary>
    /// Bumped on every profile or lock change; availability checks compare against it so that only
    /// the latest one writes its result.
    /// </summary>
    private int _availabilityVersion;

    [IgnoreDataMember]
    private bool disposedValue;

    [IgnoreDataMember]
    private readonly CompositeDisposable _d = new();

    public AzureSynthesizer(
        IAzureFunctionLock functionLock,
        AzureVoiceSystem voiceSystem,
        AzureVoiceCloudProfiles profiles,
        SsmlBuilder ssmlBuilder,
        IOptionsMonitor<AzureVoiceOption> settingManager,
        IOptionsMonitor<AzureVoiceConfiguration> configurationManager, SapiDataStoreProvider sapiDataStoreProvider, MuteDataStoreProvider muteDataStoreProvider, HttpClient httpClient)
    {
        Profiles = profiles;
        _voiceSystem = voiceSystem;
        _ssmlBuilder = ssmlBuilder;
        _sapiDataStoreProvider = sapiDataStoreProvider;
        _muteDataStoreProvider = muteDataStoreProvider;
        _httpClient = httpClient;
        // Holds null until an enabled, non-null profile arrives; each Synthesize call reads it
        // once at the start.
        LowLevelSynthesizer = new ReactivePropertySlim<LowLevelAzureSynthesizer?>().AddTo(_d);
        // The service reports itself as unavailable until the first availability check completes.
        InternalAvailability = new ReactivePropertySlim<AzureAvailability>(
            new AzureAvailability(false, ""),
            ReactivePropertyMode.Default).AddTo(_d);

        // CombineLatest fires only after both the selected profile and Enabled have produced a
        // value, then on every change of either. Configuration is read from CurrentValue at that
        // moment, so a configuration change alone does not start a new check.
        profiles.SelectedProfile
            .CombineLatest(functionLock.Enabled)
            .Subscribe(tuple =>
            {
                // ReSharper disable once AsyncVoidMethod
                async void ChangeProfileHandler(IAzureVoiceCloudProfile obj, AzureVoiceConfiguration option, bool enabled)
                {
                    // This is incremented before any branch, so disabling or switching profiles
                    // also invalidates a check that is still awaiting.
                    var version = Interlocked.Increment(ref _availabilityVersion);
                    if (!enabled)
                    {
                        LowLevelSynthesizer.Value = null;
                        InternalAvailability.Value = new AzureAvailability(false, "この製品グレードではサポートされていません。");
                        return;
                    }

                    // A null profile while enabled leaves the current synthesizer and availability
                    // unchanged.
                    if (obj is null) return;

                    LowLevelSynthesizer.Value = new LowLevelAzureSynthesizer(obj, _httpClient);
                    var prop = InternalAvailability;
                    var result = await obj.GetAvailability(_httpClient, option, CancellationToken.None);
                    // Example: switching to profile A takes version 1, then switching to B takes
                    // version 2; when A's check finishes later, 1 != 2 and its result is dropped.
                    if (version != Volatile.Read(ref _availabilityVersion)) return;
                    prop.Value = result;
                }

                ChangeProfileHandler(tuple.Item1, configurationManager.CurrentValue, tuple.Item2);
            })
            .AddTo(_d);
    }

    public AzureVoiceCloudProfiles Profiles { get; }
    private ReactivePropertySlim<LowLevelAzureSynthesizer?> LowLevelSynthesizer { get; }
    private ReactivePropertySlim<AzureAvailability> InternalAvailability { get; }
    public IReadOnlyReactiveProperty<AzureAvailability> Availability => InternalAvailability;

    /// <summary>
    /// Wraps the whole text as one source with a default-constructed diff, so it follows the same
    /// mute, SAPI and SSML path as multi-segment input.
    /// </summary>
    public Task Synthesize(string text, AzureVoiceOption setting, AzureVoiceConfiguration configuration, IBufferWriter<byte> writer, LockBag<WaveFormat> formatChannel, CancellationToken cancellationToken)
    {
        return Synthesize(
            [new AzureSynthesizeSource(new ReadingToken(text), new AzureVoiceOptionDiff())],
            setting,
            configuration,
            writer,
            formatChannel,
            cancellationToken);
    }

    public Task Synthesize(IEnumerable<AzureSynthesizeSource> source, AzureVoiceOption setting, AzureVoiceConfiguration configuration, IBufferWriter<byte> writer, LockBag<WaveFormat> formatChannel, CancellationToken cancellationToken)
    {
        var synthesizer = LowLevelSynthesizer.Value;
        // With no synthesizer selected (locked, or no profile yet), nothing is written and the
        // task completes successfully; the format is still published so the reader is released.
        if (synthesizer is null) return formatChannel.SetValue(new WaveFormat());

        // 1. Differentを適用
        // 2. Muteを適用
        // 3. Sapiを適用

        var muteApplied = ApplyMuteDictionary(source, setting, cancellationToken);
        // Both stages are lazy iterators, so no dictionary work or cancellation check runs until
        // sapiApplied is enumerated.
        var sapiApplied = ApplySapiDictionary(muteApplied, setting, cancellationToken);
        var ssml = _ssmlBuilder.GetSsml(sapiApplied, setting);
        return synthesizer.Synthesize(
            ssml,
            setting, configuration, writer, formatChannel, cancellationToken);
    }

    /// <summary>
    /// Settings are cumulative: each segment's diff is applied on top of the setting reached by the
    /// previous segment, so a voice change in segment 2 still holds in segment 3 unless it is
    /// overridden. The voice found for that setting selects the mute entries. Example:
    /// "ab&lt;x&gt;cd" with mute word "&lt;x&gt;" tokenizes to "ab", a matched "&lt;x&gt;", and
    /// "cd", and yields "abcd".
    /// </summary>
    private IEnumerable<AzureSynthesizeSource> ApplyMuteDictionary(IEnumerable<AzureSynthesizeSource> sequence, AzureVoiceOption initialSetting, CancellationToken cancellationToken)
    {
        var currentSetting = initialSetting;
        foreach (var s in sequence)
        {
            cancellationToken.ThrowIfCancellationRequested();
            currentSetting = s.Setting.Apply(currentSetting);

            // FirstOrDefault gives null when no voice matches VoiceName, and that null is passed
            // to GetEntries as it is.
            var voice = _voiceSystem.AzureVoices.Value
                .FirstOrDefault(x => x.Is(currentSetting.VoiceName));

            var entries = _muteDataStoreProvider.GetEntries(voice);

            var entryWords = entries.Select(x => x.Word).ToArray();

            var stringSegment = s.Text;
            var tagsRemovedText =
                stringSegment
                .Tokenize(entryWords)
                .Where(x => !x.Matched)
                .Select(x => x.StringSegment.Value ?? "")
                .JoinString();

            // The with expression keeps the segment's diff, so the SAPI stage replays the same
            // settings chain and picks the same voices.
            yield return s with { Text = tagsRemovedText };
        }
    }

    /// <summary>
    /// Each matched SAPI word is replaced by its entry's Reading and unmatched text is kept; a
    /// token with a null value adds an empty piece. Settings and voices are tracked per segment in
    /// the same way as the mute stage.
    /// </summary>
    private IEnumerable<AzureSynthesizeSource> ApplySapiDictionary(IEnumerable<AzureSynthesizeSource> sequence, AzureVoiceOption initialSetting, CancellationToken cancellationToken)
    {
        var currentSetting = initialSetting;
        foreach (var s in sequence)
        {
            cancellationToken.ThrowIfCancellationRequested();
            currentSetting = s.Setting.Apply(currentSetting);

            var voice = _voiceSystem.AzureVoices.Value
                .FirstOrDefault(x => x.Is(currentSetting.VoiceName));

            // Entries are looked up for every segment because the voice can change between
            // segments.
            var entries = _sapiDataStoreProvider.GetEntries(voice).ToReadOnlyList();

            var removedString =
                s.Text
                    .Tokenize(entries, entry => entry.Word)
                    .Select(token => token is { Matched: true, Pattern: { } entry } ? entry.Reading : token.StringSegment.Value ?? "")
                    .JoinString();

            yield return s with { Text = removedString };
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Repeat calls return at once. Only the explicit Dispose path releases _d; the finalizer path
    /// only marks the instance as disposed.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (disposedValue) return;

        if (disposing)
        {
            _d.Dispose();
        }

        disposedValue = true;
    }

    ~AzureSynthesizer()
    {
        Dispose(false);
    }
}
