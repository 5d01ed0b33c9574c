/*
 * Owns the FS voice setting and keeps its selected voice name in step with the voice list from
 * FsVoiceProvider. The constructor subscribes to that list. Each refresh moves Name to the first
 * voice when the current name matches none of them. Reset replaces the whole setting with one
 * naming the first available voice, or an empty name when there are none. The subscription is held
 * in _d and released on Dispose.
 */
using Microsoft.Extensions.Logging;

using Reactive.Bindings.Extensions;

using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Options;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.SourceGenerators.Options;
using Cydevex.Voices.FS.Parameters;
using Cydevex.Voices.FS.Voice;

using System.Reactive.Disposables;
using System.Runtime.Serialization;

using ZLogger;

namespace Cydevex.Voices.FS.Setting;

[RecordObservableMember(typeof(FsSetting), nameof(CurrentValue), "Internal")]
[Disposable(nameof(_d))]
[Logging(nameof(StaticLogger), nameof(_logger))]
public sealed partial class FsSettingOwner : OptionsOwner<FsSetting>
{
    private readonly FsVoiceProvider _voiceProvider;

    public FsSettingOwner(JsonSettingRegistry settingRegistry, FsVoiceProvider voiceProvider) : base(settingRegistry)
    {
        _voiceProvider = voiceProvider;
        // AddTo ties the subscription to _d, so disposing the owner stops further refresh
        // callbacks.
        _voiceProvider.FsVoices.Subscribe(VoiceListRefreshed).AddTo(_d);
    }

    #region IDisposable

    [IgnoreDataMember]
    private readonly CompositeDisposable _d = [];

    [IgnoreDataMember]
    private bool disposedValue;

    #endregion

    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(FsSettingOwner));
    [IgnoreDataMember]
    private readonly ILogger<FsSettingOwner> _logger = LogManager.CreateLogger<FsSettingOwner>();


    public void Dispose()
    {
        // このコードを変更しないでください。クリーンアップ コードを 'Dispose(bool disposing)' メソッドに記述します
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        // The disposedValue flag turns repeated Dispose calls into no-ops.
        if (!disposedValue)
        {
            // Only an explicit Dispose releases _d; the finalizer path leaves managed objects
            // alone.
            if (disposing)
            {
                _d.Dispose();
            }

            disposedValue = true;
        }
    }

    ~FsSettingOwner()
    {
        Dispose(disposing: false);
    }

    public override void Reset()
    {
        // The previous value is kept so the trace log can show the setting before and after the
        // reset.
        var tmp = CurrentValue;
        var voices = _voiceProvider.FsVoices.Value;
        CurrentValue = new()
        {
            Name = voices.FirstOrDefault()?.Id ?? "",
        };
        _logger.OnTrace()?.ZLogTraceWithPayload((tmp, CurrentValue), "Reset Option");
    }
    public override Task ResetAsync(CancellationToken cancellationToken)
    {
        Reset();
        return Task.CompletedTask;
    }

    private void VoiceListRefreshed(IReadOnlyList<FsVoice> voiceList)
    {

        // An empty list never clears Name. A name still present is kept. For example, Name "b"
        // with voices [a, c] becomes "a".
        if (voiceList.Any() && voiceList.FirstOrDefault(x => x.Is(Name)) is null)
        {
            Name = voiceList.First().Id;
        }
    }
}
