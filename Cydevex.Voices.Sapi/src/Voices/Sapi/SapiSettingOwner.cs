/*
 * Keeps the SAPI voice setting in step with the voices the registry reports, and resets it to a
 * default voice. The constructor subscribes to the registry's voice list, and each refresh that no
 * longer contains the selected voice picks a replacement. Both reset methods build a fresh setting
 * from the current list and trace the old and new values.
 */
using System.Reactive.Disposables;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Options;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.SourceGenerators.Options;
using Cydevex.Voices.Sapi.Voice;
using ZLogger;

namespace Cydevex.Voices.Sapi;

[RecordObservableMember(typeof(SapiSetting), "CurrentValue", "Internal", false)]
[Disposable("_d")]
[Logging("StaticLogger", "_logger")]
public sealed partial class SapiSettingOwner : OptionsOwner<SapiSetting>, IDisposable
{
    public SapiVoiceRegistry SapiVoiceRegistry { get; }

    public SapiSettingOwner(JsonSettingRegistry settingRegistry, SapiVoiceRegistry sapiVoiceRegistry) : base(settingRegistry, null)
    {
        SapiVoiceRegistry = sapiVoiceRegistry;

        // The subscription is added to _d, so disposing this owner ends it.
        sapiVoiceRegistry.SapiVoices.Subscribe(OnVoiceRefreshed).AddTo(_d);
    }

    private void OnVoiceRefreshed(IReadOnlyList<SapiVoice> voices)
    {
        // An empty list leaves Voice unchanged. Only a non-empty list that lacks the current voice
        // triggers a replacement.
        if (voices.Any() && voices.FirstOrDefault(x => x.Is(Voice)) == null)
        {
            // Prefers the voice whose language ranks lowest under
            // LanguagePriority.ForeignLanguages, then the first voice, then an empty string.
            Voice = voices.MinBy(x => x.Language, LanguagePriority.ForeignLanguages)?.Id ?? voices.FirstOrDefault()?.Id ?? "";
        }
    }

    public override void Reset()
    {
        var old = CurrentValue;
        // Unlike a refresh, a reset takes the first voice without language priority, or an empty
        // string when there is none.
        CurrentValue = new SapiSetting()
        {
            Voice = SapiVoiceRegistry.SapiVoices.Value.FirstOrDefault()?.Id ?? "",
        };

        if (_logger.OnTrace() is { } logger)
        {
            logger.ZLogTraceWithPayload(new { Old = old, New = CurrentValue }, "Reset Option");
        }
    }

    public override Task ResetAsync(CancellationToken cancellationToken)
    {
        var old = CurrentValue;
        CurrentValue = new SapiSetting()
        {
            Voice = SapiVoiceRegistry.SapiVoices.Value.FirstOrDefault()?.Id ?? "",
        };

        if (_logger.OnTrace() is { } logger)
        {
            logger.ZLogTraceWithPayload(new { Old = old, New = CurrentValue }, "Reset Option");
        }

        // Completes synchronously and never consults the token.
        return Task.CompletedTask;
    }
}
