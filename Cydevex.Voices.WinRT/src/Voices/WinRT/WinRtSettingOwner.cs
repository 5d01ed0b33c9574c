/*
 * Owns the current WinRtSetting on top of the JSON setting registry and keeps its speaker Id
 * pointing at an available voice. The constructor subscribes to the registry's voice list, and
 * each list it receives is checked against the stored Id. Both reset methods replace the whole
 * setting with defaults and take Id from the first listed voice.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Reactive.Disposables;
using Microsoft.Extensions.Logging;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Options;
using System.Runtime.Serialization;
using System.Text.Json;
using ZLogger;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.SourceGenerators.Options;

namespace Cydevex.Voices.WinRT;

/// <summary>
/// Windows標準読み上げ設定のオーナー
/// </summary>
[RecordObservableMember(typeof(WinRtSetting), "CurrentValue", "Internal", false)]
[Disposable("_d"), Logging("StaticLogger", "_logger")]
public sealed partial class WinRtSettingOwner : OptionsOwner<WinRtSetting>
{
    [IgnoreDataMember] private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(WinRtSettingOwner));
    [IgnoreDataMember] private readonly ILogger<WinRtSettingOwner> _logger = LogManager.CreateLogger<WinRtSettingOwner>();

    [IgnoreDataMember] private readonly CompositeDisposable _d = [];
    [IgnoreDataMember] private bool disposedValue;

    public WinRtSettingOwner(JsonSettingRegistry settingRegistry, WinRtVoiceRegistry winRtVoiceRegistry)
        : base(settingRegistry)
    {
        WinRtVoiceRegistry = winRtVoiceRegistry;
        // The subscription is held in _d, so it is released when _d is disposed.
        WinRtVoiceRegistry.WinRtVoices.Subscribe(OnVoiceListRefreshed).AddTo(_d);
    }

    /// <summary>
    /// WinRt音声レジストリ
    /// </summary>
    public WinRtVoiceRegistry WinRtVoiceRegistry { get; }

    private void OnVoiceListRefreshed(IReadOnlyList<WinRtVoice> voices)
    {
        // An empty list leaves Id untouched, and a replacement is chosen only when voices exist
        // but none matches the stored Id.
        if (voices.Any() && voices.FirstOrDefault(x => x.Is(Id)) is null)
        {
            // Prefers the voice whose language comes first under the ForeignLanguages priority,
            // then the first voice's Id, then an empty string.
            Id = voices.MinBy(x => x.Language, LanguagePriority.ForeignLanguages)?.Id
                 ?? voices.FirstOrDefault()?.Id
                 ?? "";
        }
    }

    public override void Reset()
    {
        var oldValue = CurrentValue;
        // Other properties take their declared defaults, 1.0 for volume, pitch, rate and accent
        // with both flags false, and Id follows plain list order rather than the language
        // priority.
        CurrentValue = new()
        {
            Id = WinRtVoiceRegistry.WinRtVoices.Value.FirstOrDefault()?.Id ?? ""
        };
        _logger.OnTrace()?.ZLogTraceWithPayload(new { oldValue, CurrentValue }, "Reset Option");
    }

    public override Task ResetAsync(CancellationToken cancellationToken)
    {
        var oldValue = CurrentValue;
        CurrentValue = new()
        {
            Id = WinRtVoiceRegistry.WinRtVoices.Value.FirstOrDefault()?.Id ?? ""
        };
        _logger.OnTrace()?.ZLogTraceWithPayload(new { oldValue, CurrentValue }, "Reset Option");
        // The reset is done synchronously before this already completed task is returned.
        return Task.CompletedTask;
    }
}
