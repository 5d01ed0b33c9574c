/*
 * Keeps a reactive list of SAPI voices that follows the function lock's Available flag, plus a
 * derived list of distinct languages. Voices are enumerated when the flag is on; the list is empty
 * when it is off or enumeration throws. Lookup methods read the current list, and subscriptions
 * are collected in _d.
 */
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
using ZLogger;

namespace Cydevex.Voices.Sapi.Voice;

[Disposable("_d")]
[Logging("StaticLogger", "_logger")]
public sealed partial class SapiVoiceRegistry : IVoiceProvider
{
    public IReadOnlyReactiveProperty<IReadOnlyList<SapiVoice>> SapiVoices { get; }
    
    /// <summary>
    /// Seed values are computed synchronously from current state, so both properties hold a list
    /// before any change arrives; the field initializers for _d and _logger have already run by
    /// then.
    /// </summary>
    public SapiVoiceRegistry(ISapiFunctionLock functionLock)
    {
        // 利用できるかどうかで
        SapiVoices = functionLock.Available
           .Select(InitVoices)
           .ToReadOnlyReactivePropertySlim(InitVoices(functionLock.Available.Value)!)
           .AddTo(_d);
        
        // Recomputed from each new voice list, keeping languages in step with voices.
        Languages = SapiVoices
           .Select(ListLanguages)
           .ToReadOnlyReactivePropertySlim(ListLanguages(SapiVoices.Value)!)
           .AddTo(_d);
    }
    
    public string EngineName => "SAPI音声";
    
    public IReadOnlyReactiveProperty<IReadOnlyList<LanguageTag>> Languages { get; }
    
    public IReadOnlyReactiveProperty<IReadOnlyList<IVoice>> Voices => SapiVoices;
    
    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(SapiVoiceRegistry));
    
    private IReadOnlyList<SapiVoice> InitVoices(bool enabled)
    {
        // Disabled yields an empty list, never null.
        if (!enabled)
        {
            return [];
        }
        
        try
        {
            return SapiVoice.Enumerate().ToList();
        }
        catch (Exception e)
        {
            // Swallowing the error keeps the reactive chain from faulting; the list just becomes
            // empty.
            _logger.OnError()?.ZLogError(e, $"""{e.Message}"""); 
            return [];
        }
    }
    
    private IReadOnlyList<LanguageTag> ListLanguages(IReadOnlyList<SapiVoice> x)
    {
        // Distinct keeps first-occurrence order, so languages follow voice enumeration order; no
        // voices gives an empty array.
        return x.Select(y => y.Language)
           .Distinct(LanguageTagEqualityComparer.Instance)
           .ToArray()!;
    }
    
    public SapiVoice? GetVoice(string voiceName) => SapiVoices.Value.FirstOrDefault(x => x.Is(voiceName));
    
    /// <summary>
    /// The first LanguageScriptEquals match wins; otherwise the first LanguageEquals match, else
    /// null.
    /// </summary>
    public SapiVoice? GetVoice(LanguageTag languageTag)
        => SapiVoices.Value.FirstOrDefault(x => languageTag.LanguageScriptEquals(x.Language)) ??
            SapiVoices.Value.FirstOrDefault(x => languageTag.LanguageEquals(x.Language));
    
    /// <summary>
    /// Null when no voices are available.
    /// </summary>
    public SapiVoice? GetVoice() => SapiVoices.Value.FirstOrDefault();
    
    [IgnoreDataMember]
    private readonly ILogger<SapiVoiceRegistry> _logger
        = LogManager.CreateLogger<SapiVoiceRegistry>();
    
    [IgnoreDataMember]
    private readonly CompositeDisposable _d = [];
}
