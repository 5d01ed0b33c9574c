/*
 * Keeps the hit voice setting in step with the voices the provider reports. The constructor
 * subscribes to the provider's voice list, and each refresh that drops the selected Kind moves it
 * to another available voice. Reset rebuilds the whole setting from the current list, and
 * ResetAsync runs it synchronously. The subscription lives in _d until Dispose.
 */
using System.Reactive.Disposables;
using System.Runtime.Serialization;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Options;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.SourceGenerators.Options;
using ZLogger;
using Cydevex.Voices.HitVoice.Settings;

namespace Cydevex.Voices.HitVoice.Setting;

[RecordObservableMember(typeof(HitVoiceSetting), "CurrentValue", "Internal", false)]
[Disposable("_d")]
[Logging("StaticLogger", "_logger")]
public sealed partial class HitVoiceSettingOwner : OptionsOwner<HitVoiceSetting>, IDisposable
{
    [IgnoreDataMember]
    private bool disposedValue;
    [IgnoreDataMember]
    private readonly ILogger<HitVoiceSettingOwner> _logger = LogManager.CreateLogger<HitVoiceSettingOwner>();
    [IgnoreDataMember]
    private readonly CompositeDisposable _d = [];

    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(HitVoiceSettingOwner));

    public HitVoiceSettingOwner(JsonSettingRegistry settingRegistry, HitVoiceVoiceProvider voiceProvider)
        : base(settingRegistry)
    {
        this.VoiceProvider = voiceProvider;
        // The subscription is added to _d, so disposing this owner stops the refresh handling.
        this.VoiceProvider.HitVoiceInfos
            .Subscribe(this.OnVoiceListRefreshed)
            .AddTo(this._d);
    }

    public HitVoiceVoiceProvider VoiceProvider { get; }

    private void OnVoiceListRefreshed(IReadOnlyList<HitVoiceInfo> voices)
    {
        // An empty list leaves Kind unchanged. Otherwise Kind is replaced only when no voice has
        // it: the first V4 voice wins, then the first V3 voice, then 0.
        if (voices.Any() && voices.FirstOrDefault(x => x.Kind == this.Kind) == null)
        {
            this.Kind = voices.FirstOrDefault(x => x.IsV4)?.Kind
                      ?? voices.FirstOrDefault(x => x.IsV3)?.Kind
                      ?? 0;
        }
    }

    public override void Reset()
    {
        var old = this.CurrentValue;
        var voices = this.VoiceProvider.HitVoiceInfos.Value;
        // For example, with no V4 voice and a V3 voice of Kind 5, this gives Kind 5, V4Kind 1000
        // and V3Kind 5.
        this.CurrentValue = new HitVoiceSetting
        {
            Kind = voices
                .FirstOrDefault(x => x.IsV4)?.Kind
                ?? voices
                    .FirstOrDefault(x => x.IsV3)?.Kind
                ?? 0,
            V4Kind = voices
                         .FirstOrDefault(x => x.IsV4)?.Kind
                     ?? 1000,
            V3Kind = voices
                         .FirstOrDefault(x => x.IsV3)?.Kind
                     ?? 0,
        };
        // The payload is only built when OnTrace() returns non-null.
        _logger.OnTrace()?.ZLogTraceWithPayload(new { Old = old, New = this.CurrentValue }, "Reset Option");
    }

    public override Task ResetAsync(CancellationToken cancellationToken)
    {
        Reset();
        return Task.CompletedTask;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        // This guard makes a second Dispose call, or the finalizer after Dispose, do nothing.
        if (disposedValue) return;
        if (disposing)
        {
            // The finalizer path passes false and skips this step.
            _d.Dispose();
        }
        disposedValue = true;
    }

    ~HitVoiceSettingOwner() =>
        Dispose(false);
}
