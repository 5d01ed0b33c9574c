/*
 * Keeps a reactive list of SAPI voices that is rebuilt whenever the lock's Enabled flag changes,
 * plus a derived list of their distinct languages. Both lists are seeded with current values, and
 * their subscriptions are added to _d for disposal. The lookup methods read the latest list
 * snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Sapi.Voice;
using ZLogger;

namespace Cydevex.Voices.Sapi;

[Disposable("_d")]
[Logging("StaticLogger", "_logger")]
public sealed partial class SapiVoiceRegistry : IVoiceProvider
{
    public SapiVoiceRegistry(ISapiFunctionLock functionLock)
    {
        // The initial value is computed here, so SapiVoices.Value is already set when Languages is
        // built from it below.
        SapiVoices = functionLock.Enabled.Select(InitVoices)
            .ToReadOnlyReactivePropertySlim(InitVoices(functionLock.Enabled.Value),
                ReactivePropertyMode.Default).AddTo(_d);

        Languages = SapiVoices.Select(ListLanguages)
            .ToReadOnlyReactivePropertySlim(ListLanguages(SapiVoices.Value), ReactivePropertyMode.Default)
            .AddTo(_d);
    }


    public IReadOnlyReactiveProperty<IReadOnlyList<SapiVoice>> SapiVoices { get; }

    public string EngineName => "SAPI音声";

    public IReadOnlyReactiveProperty<IReadOnlyList<LanguageTag>> Languages { get; }

    public IReadOnlyReactiveProperty<IReadOnlyList<IVoice>> Voices => SapiVoices;

    private IReadOnlyList<SapiVoice> InitVoices(bool enabled)
    {
        // A disabled lock and a failed enumeration both give an empty list; the exception is
        // logged, not rethrown.
        if (!enabled) return [];

        try
        {
            return SapiVoice.Enumerate().ToList();
        }
        catch (Exception ex)
        {
            _logger.OnError()?.ZLogError(ex, $"{ex.Message}");
        }

        return [];
    }

    private IReadOnlyList<LanguageTag> ListLanguages(IReadOnlyList<SapiVoice> x)
    {
        // Duplicates are dropped using the language-tag comparer, not reference equality.
        return x.Select(static y => y.Language).Distinct(LanguageTagEqualityComparer.Instance).ToArray();
    }

    public SapiVoice? GetVoice(string voiceName)
    {
        return SapiVoices.Value.FirstOrDefault(x => x.Is(voiceName));
    }

    public SapiVoice? GetVoice(LanguageTag languageTag)
    {
        // A voice that matches both language and script wins over one that matches only the
        // language; with no voices, both searches return null.
        var voice = SapiVoices.Value.FirstOrDefault(x => languageTag.LanguageScriptEquals(x.Language));
        if (voice != null) return voice;

        return SapiVoices.Value.FirstOrDefault(x => languageTag.LanguageEquals(x.Language));
    }

    public SapiVoice? GetVoice()
    {
        return SapiVoices.Value.FirstOrDefault();
    }
}
