/*
 * Keeps the latest Azure translation entries split into four sorted lists, depending on whether
 * each entry's source and target language is the All wildcard, and merges those lists for a
 * language pair on request. OnChanged pulls the newest entries from the data store and hands them
 * to Update, which rebuilds all four lists. Entries then reads whatever the lists hold at the
 * moment it is called. The four reactive properties are added to _d so they are disposed together.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Runtime.Serialization;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Collections;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Linq;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.Translators.Dictionary;

namespace Cydevex.Translators.Azure.Dictionary;

[Disposable("_d")]
public sealed partial class AzureTranslationDataStoreCache : ITranslationDataStoreEventHandler
{
    /// <summary>
    /// Each list is ordered by TranslateFrom length, longest first, with ties broken by
    /// TranslateFrom ascending, so longer source phrases come first within each list.
    /// </summary>
    private readonly ReactivePropertySlim<IReadOnlyList<AzureTranslationEntry>> _cacheFromAllSpecified;
    private readonly ReactivePropertySlim<IReadOnlyList<AzureTranslationEntry>> _cacheFromAllToAll;
    private readonly ReactivePropertySlim<IReadOnlyList<AzureTranslationEntry>> _cacheFromSpecifiedToAll;
    private readonly ReactivePropertySlim<IReadOnlyList<AzureTranslationEntry>> _cacheNormal;

    /// <summary>
    /// Excluded from data-contract serialization; it only holds the reactive properties for
    /// disposal.
    /// </summary>
    [IgnoreDataMember]
    private readonly CompositeDisposable _d = new();

    public AzureTranslationDataStoreCache()
    {
        // Every list starts empty, so Entries returns an empty list until the first Update.
        _cacheNormal = new ReactivePropertySlim<IReadOnlyList<AzureTranslationEntry>>([]).AddTo(_d);
        _cacheFromSpecifiedToAll =
            new ReactivePropertySlim<IReadOnlyList<AzureTranslationEntry>>([]).AddTo(_d);
        _cacheFromAllSpecified =
            new ReactivePropertySlim<IReadOnlyList<AzureTranslationEntry>>([]).AddTo(_d);
        _cacheFromAllToAll = new ReactivePropertySlim<IReadOnlyList<AzureTranslationEntry>>([]).AddTo(_d);
    }

    public void OnChanged(IDataStore context)
    {
        Update(context.Set<AzureTranslationEntry>()
            .GetLatest()
            .OrderByDescending(x => x.TranslateFrom.Length)
            .ToArray());
    }

    /// <summary>
    /// The four filters cover each combination of from-is-All and to-is-All exactly once, so every
    /// entry lands in exactly one list. An empty input empties all four lists.
    /// </summary>
    public void Update(IReadOnlyList<AzureTranslationEntry> list)
    {
        _cacheNormal.Value = list
            .Where(x => !x.TranslateFromLanguage.Equals(KnownLanguageTags.All) &&
                        !x.TranslateToLanguage.Equals(KnownLanguageTags.All))
            .OrderByDescending(x => x.TranslateFrom.Length)
            .ThenBy(x => x.TranslateFrom)
            .ToReadOnlyList();

        _cacheFromSpecifiedToAll.Value = list
            .Where(x => !x.TranslateFromLanguage.Equals(KnownLanguageTags.All) &&
                        x.TranslateToLanguage.Equals(KnownLanguageTags.All))
            .OrderByDescending(x => x.TranslateFrom.Length)
            .ThenBy(x => x.TranslateFrom)
            .ToReadOnlyList();

        _cacheFromAllSpecified.Value = list
            .Where(x => x.TranslateFromLanguage.Equals(KnownLanguageTags.All) &&
                        !x.TranslateToLanguage.Equals(KnownLanguageTags.All))
            .OrderByDescending(x => x.TranslateFrom.Length)
            .ThenBy(x => x.TranslateFrom)
            .ToReadOnlyList();

        _cacheFromAllToAll.Value = list
            .Where(x => x.TranslateFromLanguage.Equals(KnownLanguageTags.All) &&
                        x.TranslateToLanguage.Equals(KnownLanguageTags.All))
            .OrderByDescending(x => x.TranslateFrom.Length)
            .ThenBy(x => x.TranslateFrom)
            .ToReadOnlyList();
    }

    /// <summary>
    /// The result lists pair-specific entries first, then source-to-All, then All-to-target, then
    /// All-to-All, and each segment keeps its own length ordering. For translateTo ja and
    /// translateFrom en this yields en→ja, en→All, All→ja, then All→All entries. A null
    /// translateFrom drops the first two segments, leaving only entries whose source is All.
    /// </summary>
    public IReadOnlyList<AzureTranslationEntry> Entries(LanguageTag translateTo, LanguageTag translateFrom)
    {
        return _cacheNormal.Value
            .Where(entry => entry.TranslateToLanguage.Equals(translateTo)
                            && (object)translateFrom != null
                            && entry.TranslateFromLanguage.Equals(translateFrom))
            .Concat(_cacheFromSpecifiedToAll.Value
                .Where(entry => (object)translateFrom != null
                                && entry.TranslateFromLanguage.Equals(translateFrom)))
            .Concat(_cacheFromAllSpecified.Value.Where(entry => entry.TranslateToLanguage.Equals(translateTo)))
            .Concat(_cacheFromAllToAll.Value)
            .ToReadOnlyList();
    }
}
