/*
 * Holds the persisted AzureVoiceOption and keeps its VoiceName pointing at a voice the provider
 * currently lists. The constructor subscribes to the provider's voice list. On each refresh, a
 * name that matches no listed voice is replaced with the first voice's Id. Reset builds a fresh
 * option from the list held at that moment. The subscription is added to _d, which Dispose
 * releases so that refreshes stop updating the option.
 */
using Reactive.Bindings.Extensions;
using Cydevex.Extensions;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Options;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.SourceGenerators.Options;
using Cydevex.Voices.Azure.Voice;
using System.Reactive.Disposables;
using System.Runtime.Serialization;
using ZLogger;

namespace Cydevex.Voices.Azure.Setting;

[RecordObservableMember(typeof(AzureVoiceOption), "CurrentValue", "Internal")]
[Logging]
[Disposable]
public sealed partial class AzureVoiceOptionOwner : OptionsOwner<AzureVoiceOption>, IDisposable
{
    [IgnoreDataMember]
    bool disposedValue;
    public AzureVoiceOptionOwner(
        JsonSettingRegistry settingRegistry,
        AzureVoiceProvider azureVoiceProvider)
        : base(settingRegistry)
    {
        AzureVoiceProvider = azureVoiceProvider;

        AzureVoiceProvider.AzureVoices
            .Subscribe(VoiceListRefreshed)
            .AddTo(_d);
    }

    public AzureVoiceProvider AzureVoiceProvider { get; }

    void VoiceListRefreshed(IReadOnlyList<AzureVoice> voiceList)
    {
        // An empty list leaves VoiceName alone, so a refresh that returns nothing keeps the saved
        // choice. For example, with voices [A, B] and a VoiceName that matches neither, VoiceName
        // becomes A's Id. Matching uses AzureVoice.Is, not plain Id equality.
        if (voiceList.Any() &&
            voiceList.FirstOrDefault(x => x.Is(VoiceName)) == null)
        {
            VoiceName = voiceList.First().Id;
        }
    }

    public override void Reset()
    {
        // The old value is kept only so the trace log can show it next to the new one.
        var previous = CurrentValue;
        var voices = AzureVoiceProvider.AzureVoices.Value;

        // When no voices are loaded yet, VoiceName is reset to an empty string.
        var newOption = new AzureVoiceOption()
        {
            VoiceName = voices.FirstOrDefault()?.Id ?? "",
        };
        CurrentValue = newOption;
        _logger.OnTrace()?.ZLogTraceWithPayload(
            new
            {
                Before = previous,
                After = CurrentValue
            },
            $"Reset Option");
    }

    public override Task ResetAsync(CancellationToken cancellationToken)
    {
        // Reset does the work synchronously, and the cancellation token is not consulted.
        Reset();
        return Task.CompletedTask;
    }

    #region IDisposable

    public void Dispose()
    {
        // このコードを変更しないでください。クリーンアップ コードを 'Dispose(bool disposing)' メソッドに記述します
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    void Dispose(bool disposing)
    {
        // The flag makes a second Dispose call a no-op. The finalizer path passes false and skips
        // _d, because managed objects may already be finalized by then.
        if (!disposedValue)
        {
            if (disposing)
            {
                _d.Dispose();
            }
            disposedValue = true;
        }
    }
    ~AzureVoiceOptionOwner()
    {
        // このコードを変更しないでください。クリーンアップ コードを 'Dispose(bool disposing)' メソッドに記述します
        Dispose(disposing: false);
    }
    #endregion
}
