/*
 * Merges the voice and language lists of several providers into two live properties. The
 * constructor combines each provider's observable list with CombineLatest and flattens the results
 * in provider order. Both properties start from the providers' current values, so they are filled
 * before any emission. Lookups read the merged voice list, either by name or ID, or by language
 * with a fallback from script to plain language.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Languages;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.Voices;

/// <summary>
/// すべての音声エンジンの音声と言語をまとめて提供する
/// </summary>
[Disposable("_d")]
public sealed partial class CompositeVoiceRegistry : IDisposable
{
    /// <summary>
    /// Owns both merged properties, so disposing the registry ends their subscriptions. It is
    /// excluded from data-contract serialization.
    /// </summary>
    [IgnoreDataMember]
    private readonly CompositeDisposable _d = new();

    public CompositeVoiceRegistry(IReadOnlyList<IVoiceProvider> voiceProviders)
    {
        // Rebuilt whenever any provider's list changes, in provider order.
        Voices = voiceProviders.Select(x => x.Voices).CombineLatest()
            .Select(MergeVoices)
            .ToReadOnlyReactivePropertySlim(MergeVoices(voiceProviders.Select(x => x.Voices.Value).ToArray()))
            .AddTo(_d);
        // Built the same way as Voices, except that MergeLanguages removes duplicates.
        Languages = voiceProviders.Select(x => x.Languages).CombineLatest()
            .Select(MergeLanguages)
            .ToReadOnlyReactivePropertySlim(MergeLanguages(voiceProviders.Select(x => x.Languages.Value).ToArray()))
            .AddTo(_d);
    }

    public IReadOnlyReactiveProperty<IReadOnlyList<IVoice>> Voices { get; }

    public IReadOnlyReactiveProperty<IReadOnlyList<LanguageTag>> Languages { get; }

    /// <summary>
    /// 表示名またはIDが一致する音声を取得する
    /// </summary>
    public IVoice? GetIVoice(string nameOrId) => Voices.Value.FirstOrDefault(x => x.Is(nameOrId));

    /// <summary>
    /// 言語の既定の音声を取得する。言語と文字体系が一致する音声、無ければ言語が一致する音声のうち、エンジンの優先度の値が最も小さいもの
    /// </summary>
    public IVoice? GetVoice(LanguageTag languageTag)
    {
        // OrderBy is stable, so among voices with equal EnginePriority the merged provider order
        // decides.
        var voices = Voices.Value.OrderBy(x => x.EnginePriority).ToArray();
        // A match on language and script anywhere in the list wins over a language-only match,
        // even one with a smaller priority. The result is null if neither exists.
        return voices.FirstOrDefault(x => languageTag.LanguageScriptEquals(x.Language))
               ?? voices.FirstOrDefault(x => languageTag.LanguageEquals(x.Language));
    }

    /// <summary>
    /// Voices are not deduplicated, so one voice from two providers appears twice, and GetIVoice
    /// returns the first.
    /// </summary>
    private static IReadOnlyList<IVoice> MergeVoices(IList<IReadOnlyList<IVoice>> lists)
        => lists.SelectMany(x => x).ToArray();

    /// <summary>
    /// Distinct keeps the first occurrence of each tag, preserving provider order.
    /// </summary>
    private static IReadOnlyList<LanguageTag> MergeLanguages(IList<IReadOnlyList<LanguageTag>> lists)
        => lists.SelectMany(x => x).Distinct(LanguageTagEqualityComparer.Instance).ToArray();
}
