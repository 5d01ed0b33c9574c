/*
 * Publishes the installed WinRT voices as a reactive list that follows the function lock's Enabled
 * flag, along with a second list of their distinct languages derived from it. The voice list is
 * enumerated when Enabled is true and is empty when it is false or when enumeration throws. The
 * GetVoice overloads read the current list, and both subscriptions are added to _d so they are
 * released on disposal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using Microsoft.Extensions.Logging;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.WinRT.Synthesize;
using ZLogger;

namespace Cydevex.Voices.WinRT;

[Disposable("_d")]
[Logging("StaticLogger", "_logger")]
public sealed partial class WinRtVoiceRegistry : IVoiceProvider
{
    public const string Engine = "WinRT音声";

    public WinRtVoiceRegistry(IWinRtFunctionLock functionLock)
    {
        // Each property is seeded from the current value, so Value is usable right away; every
        // later change to Enabled re-enumerates the voices, and Languages recomputes from the new
        // list.
        this.WinRtVoices = functionLock.Enabled.Select(InitVoices).ToReadOnlyReactivePropertySlim(InitVoices(functionLock.Enabled.Value)).AddTo(this._d);
        this.Languages = this.WinRtVoices.Select(ListLanguages).ToReadOnlyReactivePropertySlim(ListLanguages(this.WinRtVoices.Value)).AddTo(this._d);
    }
    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(WinRtVoiceRegistry));

    public IReadOnlyReactiveProperty<IReadOnlyList<WinRtVoice>> WinRtVoices { get; }
    public string EngineName => Engine;
    public IReadOnlyReactiveProperty<IReadOnlyList<LanguageTag>> Languages { get; }
    public IReadOnlyReactiveProperty<IReadOnlyList<IVoice>> Voices => this.WinRtVoices;
    
    private IReadOnlyList<WinRtVoice> InitVoices(bool enabled)
    {
        // The exception is caught and logged here, so it never reaches the Enabled subscription;
        // callers just see an empty list.
        if ( enabled is false )
        {
            return Array.Empty<WinRtVoice>();
        }
        try
        {
            // Sorting by language fixes the order that every GetVoice overload searches, so the
            // parameterless overload returns the first voice in language order.
            return LowLevelWinRtVoiceSynthesizer.Voices().OrderBy(x => x.Language).ToList();
        }
        catch ( Exception ex )
        {
            this._logger.OnError()?.ZLogError(ex, ex.Message);

            return Array.Empty<WinRtVoice>();
        }
    }

    private IReadOnlyList<LanguageTag> ListLanguages(IReadOnlyList<WinRtVoice> x)
    {
        // Distinct keeps the first occurrence of each tag, so the result stays in the sorted voice
        // order.
        return x.Select(y => y.Language)
                .Distinct(LanguageTagEqualityComparer.Instance)
                .ToArray();
    }


    /// <summary>
    /// Returns the first voice in language order whose id or display name exactly equals voiceName,
    /// or null if none does.
    /// </summary>
    public WinRtVoice? GetVoice(string voiceName)
    {
        return this.WinRtVoices.Value
                   .FirstOrDefault(x => x.Is(voiceName));
    }

    /// <summary>
    /// Runs two passes: first a match on language and script, then a looser match on language
    /// alone; returns null when neither pass finds a voice.
    /// </summary>
    public WinRtVoice? GetVoice(LanguageTag languageTag)
    {
        var voice = this.WinRtVoices.Value
                        .FirstOrDefault(x => languageTag.LanguageScriptEquals(x.Language));
        if ( voice is not null ) return voice;

        return this.WinRtVoices.Value
                   .FirstOrDefault(x => languageTag.LanguageEquals(x.Language));
    }

    /// <summary>
    /// Returns null when the list is empty, for example when the lock is disabled.
    /// </summary>
    public WinRtVoice? GetVoice()
    {
        return this.WinRtVoices.Value.FirstOrDefault();
    }
}
