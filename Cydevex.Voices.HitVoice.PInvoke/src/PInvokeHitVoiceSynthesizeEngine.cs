/*
 * Keeps one V3 and one V4 synthesizer as reactive properties, building a new one whenever that
 * version's voice mode or engine config changes or a refresh is pushed, and passing each new value
 * through DisposePreviousValue before storing it. Availability, per-version status and the
 * combined voice list are all derived from those two properties, and dictionary changes are pushed
 * into whichever synthesizers exist. Text, symbol and conversion calls choose a synthesizer by
 * setting kind and fall back to the other version. Every subscription and derived property is
 * added to one CompositeDisposable that disposal tears down.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.Serialization;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Options;
using Cydevex.Extensions.Reactive;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.Voices.HitVoice.Dictionary;
using Cydevex.Voices.HitVoice.PInvoke.Synthesize;
using Cydevex.Voices.HitVoice.Settings;
using Cydevex.Voices.HitVoice.V3;
using Cydevex.Voices.HitVoice.V4;

namespace Cydevex.Voices.HitVoice.PInvoke;

[Disposable("_d")]
public sealed class PInvokeHitVoiceSynthesizeEngine : IHitVoiceSynthesizeEngine, IDisposable
{
    private readonly IHitVoiceV3FunctionLock _v3FunctionLock;
    private readonly IOptionsOwner<HitVoiceV3EngineConfig> _v3EngineConfig;
    private readonly IHitVoiceV4FunctionLock _v4FunctionLock;
    private readonly IOptionsOwner<HitVoiceV4EngineConfig> _v4EngineConfig;
    private readonly IHitVoiceDictionaryProvider _dictionaryProvider;
    private readonly HitVoiceVoiceProvider _hitVoiceVoiceProvider;
    /// <summary>
    /// Guards Dispose so the composite is disposed at most once, whether Dispose runs again or the
    /// finalizer runs later.
    /// </summary>
    [IgnoreDataMember] private bool disposedValue;

    /// <summary>
    /// Collects every property and subscription made in the constructor; disposing it stops all of
    /// them together.
    /// </summary>
    [IgnoreDataMember] private readonly CompositeDisposable _d = new CompositeDisposable();
    /// <summary>
    /// Lets RefreshV3 push a mode and config pair into the same pipeline as live settings, so a new
    /// synthesizer is built even when neither setting changed.
    /// </summary>
    [IgnoreDataMember] private readonly Subject<V3InitPack> _v3Refresh = new Subject<V3InitPack>();
    [IgnoreDataMember] private readonly Subject<V4InitPack> _v4Refresh = new Subject<V4InitPack>();

    public PInvokeHitVoiceSynthesizeEngine(
        IHitVoiceV3FunctionLock v3FunctionLock,
        IOptionsOwner<HitVoiceV3EngineConfig> v3EngineConfig,
        IHitVoiceV4FunctionLock v4FunctionLock,
        IOptionsOwner<HitVoiceV4EngineConfig> v4EngineConfig,
        IHitVoiceDictionaryProvider dictionaryProvider,
        HitVoiceVoiceProvider hitVoiceVoiceProvider)
    {
        _v3FunctionLock = v3FunctionLock;
        _v3EngineConfig = v3EngineConfig;
        _v4FunctionLock = v4FunctionLock;
        _v4EngineConfig = v4EngineConfig;
        _dictionaryProvider = dictionaryProvider;
        _hitVoiceVoiceProvider = hitVoiceVoiceProvider;
        // Emits a new pack when either the V3 voice mode or the V3 config changes; the seed from
        // the current values gives the merged pipeline below a value straight away, so a first
        // synthesizer is built during construction.
        var v3Init = v3FunctionLock.VoiceMode.CombineLatest(
            v3EngineConfig,
            (mode, config) => new V3InitPack(mode, config
            )).ToReadOnlyReactivePropertySlim(new V3InitPack(
            _v3FunctionLock.VoiceMode.Value,
            _v3EngineConfig.CurrentValue
        )).AddTo(_d);
        var v4Init = v4FunctionLock.VoiceMode.CombineLatest(
            v4EngineConfig,
            (mode, config) => new V4InitPack(mode, config
            )).ToReadOnlyReactivePropertySlim(new V4InitPack(
            _v4FunctionLock.VoiceMode.Value,
            _v4EngineConfig.CurrentValue
        )).AddTo(_d);
        // Each pack, from settings or refresh, goes through GetV3Client; an Off mode stores null
        // here.
        InternalV3Synthesizer = v3Init.Merge(_v3Refresh).Select(GetV3Client)
            .DisposePreviousValue().ToReactivePropertySlim().AddTo(_d);
        InternalV4Synthesizer = v4Init.Merge(_v4Refresh).Select(GetV4Client)
            .DisposePreviousValue().ToReactivePropertySlim().AddTo(_d);
        // True while at least one version has a synthesizer, false only when both are null.
        Available = V3Synthesizer.CombineLatest(
            V4Synthesizer, (c3, c4) => c3 is not null || c4 is not null
        ).ToReadOnlyReactivePropertySlim().AddTo(_d);
        // A null synthesizer maps to a not-ready status with an empty message, which is also the
        // seed.
        V3Status = InternalV3Synthesizer.Select(
            x => x?.GetStatus() ?? new EngineStatus(false, "")
        ).ToReadOnlyReactivePropertySlim(new EngineStatus(false, "")).AddTo(_d);
        V4Status = InternalV4Synthesizer.Select(
            x => x?.GetStatus() ?? new EngineStatus(false, "")
        ).ToReadOnlyReactivePropertySlim(new EngineStatus(false, "")).AddTo(_d);
        // Puts V4 voices before V3 voices: two V4 and three V3 voices give five entries, V4 first;
        // a null side adds nothing.
        InternalHitVoiceInfos = V3Synthesizer.CombineLatest(
            V4Synthesizer, (v3, v4) => (v4?.VoiceInfos ?? []).Concat(v3?.VoiceInfos ?? []).ToArray()
        ).ToReactivePropertySlim([]).AddTo(_d);
        // Copies each new combined list into the shared voice provider.
        HitVoiceInfos.Subscribe(obj => { _hitVoiceVoiceProvider.HitVoiceInfos.Value = obj; }).AddTo(_d);
        // Sends changed entries to synthesizers that already exist; a synthesizer built later gets
        // the current cache in GetV3Client or GetV4Client instead.
        _dictionaryProvider.EntryCache.Subscribe(entries =>
        {
            V3Synthesizer.Value?.UpdateDictionary(entries);
            V4Synthesizer.Value?.UpdateDictionary(entries);
        }).AddTo(_d);
    }

    private ReactivePropertySlim<Synthesizer<HitVoiceV3UseMode, HitVoiceV3Result>?> InternalV3Synthesizer { get; }
    private ReactivePropertySlim<Synthesizer<HitVoiceV4UseMode, HitVoiceV4Result>?> InternalV4Synthesizer { get; }
    private ReactivePropertySlim<HitVoiceInfo[]> InternalHitVoiceInfos { get; }

    public IReadOnlyReactiveProperty<Synthesizer<HitVoiceV3UseMode, HitVoiceV3Result>?> V3Synthesizer =>
        InternalV3Synthesizer;

    public IReadOnlyReactiveProperty<Synthesizer<HitVoiceV4UseMode, HitVoiceV4Result>?> V4Synthesizer =>
        InternalV4Synthesizer;

    public IReadOnlyReactiveProperty<IReadOnlyList<HitVoiceInfo>> HitVoiceInfos => InternalHitVoiceInfos;
    public IReadOnlyReactiveProperty<bool> Available { get; }
    public IReadOnlyReactiveProperty<EngineStatus> V3Status { get; }
    public IReadOnlyReactiveProperty<EngineStatus> V4Status { get; }

    /// <summary>
    /// Rebuilds the list in the same V4-then-V3 order from the current synthesizers, without
    /// waiting for either synthesizer property to change.
    /// </summary>
    public Task UpdateVoiceInfos(CancellationToken cancellationToken)
    {
        var v = V4Synthesizer.Value?.VoiceInfos ?? [];
        var v1 = V3Synthesizer.Value?.VoiceInfos ?? [];
        InternalHitVoiceInfos.Value = [..v, ..v1];
        return Task.CompletedTask;
    }

    /// <summary>
    /// Uses V4 when present, else V3, and returns null rather than throwing when neither exists.
    /// </summary>
    public Task<string?> ConvertToSymbolAsync(string source, CancellationToken cancellationToken)
    {
        var synth = GetSynthesizer();
        if (synth is null) return Task.FromResult<string?>(null);
        return Task.FromResult(synth.ConvertToSymbol(source, cancellationToken));
    }
    /// <summary>
    /// Throws InvalidOperationException only when both synthesizers are null, since
    /// GetSynthesizer(kind) falls back across versions.
    /// </summary>
    public Task<byte[]> SynthesizeText(string text, HitVoiceSetting initialSetting, CancellationToken cancellationToken)
    {
        var synth = GetSynthesizer(initialSetting.Kind);
        if (synth is null) throw new InvalidOperationException();
        return Task.FromResult(synth.SynthesizeText(text, initialSetting, cancellationToken));
    }

    public Task<byte[]> SynthesizeSymbol(string symbol, HitVoiceSetting initialSetting, CancellationToken cancellationToken)
    {
        var synth = GetSynthesizer(initialSetting.Kind);
        if (synth is null) throw new InvalidOperationException();
        return Task.FromResult(synth.SynthesizeSymbol(symbol, initialSetting, cancellationToken));
    }

    public Task RefreshV3(HitVoiceV3EngineConfig currentValue, HitVoiceV3UseMode voiceModeValue, CancellationToken none)
    {
        // Replaces the synthesizer through the config pipeline. The next mode or config change
        // replaces it again.
        _v3Refresh.OnNext(new(voiceModeValue, currentValue));
        return Task.CompletedTask;
    }

    /// <summary>
    /// Does for V4 what RefreshV3 does for V3, through the V4 pipeline.
    /// </summary>
    public Task RefreshV4(HitVoiceV4EngineConfig currentValue, HitVoiceV4UseMode voiceModeValue, CancellationToken none)
    {
        _v4Refresh.OnNext(new(voiceModeValue, currentValue));
        return Task.CompletedTask;
    }

    private Synthesizer<HitVoiceV3UseMode, HitVoiceV3Result>? GetV3Client(V3InitPack initPack)
    {
        // Off yields null, so V3Status turns not-ready and Available depends on V4 alone.
        if (initPack.V3UseMode == HitVoiceV3UseMode.Off) return null;
        var synth = new Synthesizer<HitVoiceV3UseMode, HitVoiceV3Result>();
        // Loads from the DLL and voice paths in the pack's config, with the mode from the same
        // pack.
        synth.Initialize(
            initPack.V3EngineConfig.V3DllPath.Path, initPack.V3EngineConfig.V3VoicePath.Path,
            2, 512, initPack.V3UseMode
        );
        // Seeds the new instance with the current dictionary cache, because the entry subscription
        // only reaches synthesizers that exist when an update arrives.
        synth.UpdateDictionary(_dictionaryProvider.EntryCache.Value);
        return synth;
    }

    private Synthesizer<HitVoiceV4UseMode, HitVoiceV4Result>? GetV4Client(V4InitPack initPack)
    {
        if (initPack.V4UseMode == HitVoiceV4UseMode.Off) return null;
        var synth = new Synthesizer<HitVoiceV4UseMode, HitVoiceV4Result>();
        synth.Initialize(
            initPack.V4EngineConfig.V4DllPath.Path, initPack.V4EngineConfig.V4VoicePath.Path,
            2, 512, initPack.V4UseMode
        );
        synth.UpdateDictionary(_dictionaryProvider.EntryCache.Value);
        return synth;
    }

    /// <summary>
    /// Prefers V4 over V3 regardless of any setting.
    /// </summary>
    private ISynthesizer? GetSynthesizer() => V4Synthesizer.Value ?? V3Synthesizer.Value
        ?? (ISynthesizer?)null;
    /// <summary>
    /// For a V4 kind: V4 if present, else the second term is null and the chain ends on V3. For any
    /// other kind: V3 if present, else V4, else null.
    /// </summary>
    private ISynthesizer? GetSynthesizer(int kind) =>
        (HitVoiceKind.IsV4Kind(kind) ? V4Synthesizer.Value : null)
        ?? (!HitVoiceKind.IsV4Kind(kind) ? V3Synthesizer.Value : null)
        ?? V4Synthesizer.Value ?? (ISynthesizer?)V3Synthesizer.Value;

    /// <summary>
    /// Record equality compares mode and config, pairing the two values that decide a V3
    /// synthesizer.
    /// </summary>
    private sealed record V3InitPack(HitVoiceV3UseMode V3UseMode, HitVoiceV3EngineConfig V3EngineConfig);

    private sealed record V4InitPack(HitVoiceV4UseMode V4UseMode, HitVoiceV4EngineConfig V4EngineConfig);
    
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// From the finalizer disposing is false, so _d is left alone and only the flag is set.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (disposedValue) return;
        if (disposing) _d.Dispose();
        disposedValue = true;
    }

    ~PInvokeHitVoiceSynthesizeEngine()
    {
        Dispose(false);
    }
}
