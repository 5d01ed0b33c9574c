/*
 * Owns the persisted WinRtSetting and keeps its selected voice Id in step with the voices that
 * WinRtVoiceRegistry publishes. The constructor subscribes to the voice list, and each published
 * list replaces the Id only when the current one matches no voice. Reset and ResetAsync swap in a
 * default setting bound to the first available voice and trace the before and after values. The
 * subscription is held in _d, which Dispose releases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Options;
using Cydevex.SourceGenerators.Args;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.SourceGenerators.Options;
using Cydevex.Voices.WinRT.Voice;
using ZLogger;
using WinRtVoiceRegistry = Cydevex.Voices.WinRT.Voice.WinRtVoiceRegistry;

namespace Cydevex.Voices.WinRT.Setting;

[RecordObservableMember(recordType: typeof(WinRtSetting), "CurrentValue", Accessibility = "Internal")]
[Disposable(disposedValueName: "_d")]
[Logging(staticLoggerName: "StaticLogger", nonStaticLoggerName: "_logger")]
public sealed partial class WinRtSettingOwner : OptionsOwner<WinRtSetting>, IDisposable
{
    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger(categoryName: nameof(WinRtSettingOwner));

    [IgnoreDataMember]
    private bool disposedValue;

    [IgnoreDataMember]
    private readonly ILogger<WinRtSettingOwner> _logger = LogManager.CreateLogger<WinRtSettingOwner>();

    [IgnoreDataMember]
    private readonly CompositeDisposable _d = [];

    public WinRtSettingOwner(JsonSettingRegistry settingRegistry, WinRtVoiceRegistry winRtVoiceRegistry)
        : base(settingRegistry: settingRegistry)
    {
        WinRtVoiceRegistry = winRtVoiceRegistry;
        WinRtVoiceRegistry
            .WinRtVoices
            .Subscribe(onNext: OnVoiceListRefreshed)
            .AddTo(_d);
    }

    public WinRtVoiceRegistry WinRtVoiceRegistry { get; }

    /// <summary>
    /// An empty list leaves the Id alone, so a momentarily empty registry does not wipe the stored
    /// choice.
    /// </summary>
    private void OnVoiceListRefreshed(IReadOnlyList<WinRtVoice> voices)
    {
        if (!voices.Any())
            return;

        if (voices.FirstOrDefault(predicate: x => x.Is(tag: Id)) is not null)
            return;

        // Fallback order: the voice whose Language sorts lowest under
        // LanguagePriority.ForeignLanguages, then the first voice, then an empty string.
        Id = voices
                .MinBy(keySelector: x => x.Language, comparer: LanguagePriority.ForeignLanguages)
                ?.Id
             ?? voices.FirstOrDefault()?.Id
             ?? "";
    }

    public override void Reset()
    {
        var previous = CurrentValue;
        // Only Id is set; every other member takes its record default, such as Volume 1.0 and both
        // filter and decode flags false.
        CurrentValue = new WinRtSetting
        {
            Id = WinRtVoiceRegistry.WinRtVoices.Value.FirstOrDefault()?.Id ?? ""
        };

        _logger
            .OnTrace()
            ?.ZLogTrace($"Reset Option", new { Previous = previous, Current = CurrentValue, });
    }

    /// <summary>
    /// Does the same work as Reset synchronously and returns a completed task; the token is not
    /// observed.
    /// </summary>
    public override Task ResetAsync(CancellationToken cancellationToken)
    {
        var previous = CurrentValue;
        CurrentValue = new WinRtSetting
        {
            Id = WinRtVoiceRegistry.WinRtVoices.Value.FirstOrDefault()?.Id ?? ""
        };

        _logger
            .OnTrace()
            ?.ZLogTrace($"Reset Option", new { Previous = previous, Current = CurrentValue, });
        return Task.CompletedTask;
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(obj: this);
    }

    private void Dispose(bool disposing)
    {
        // This guard makes a second Dispose call, or the finalizer after an explicit Dispose, do
        // nothing.
        if (disposedValue) return;

        if (disposing)
        {
            _d.Dispose();
        }

        disposedValue = true;
    }

    /// <summary>
    /// The finalizer passes false, so _d is left alone during finalization.
    /// </summary>
    ~WinRtSettingOwner()
    {
        Dispose(disposing: false);
    }
}
