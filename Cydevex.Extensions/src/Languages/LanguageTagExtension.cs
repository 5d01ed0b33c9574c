/*
 * Adds list helpers for LanguageTag. ResolveAlias maps Chinese tags to three canonical tags for
 * equality and hashing. FillVariants adds each tag's root and sorts by LanguagePriority.Default,
 * IgnoreVariants collapses single-variant languages to their root, and Match picks the
 * best-scoring tag using LanguageTag.Match.
 */
using System.Collections.Generic;
using System.Linq;
using Cydevex.Extensions.Linq;

namespace Cydevex.Extensions.Languages;

public static class LanguageTagExtension
{
    #region Alias
    public static LanguageTag ZhHansCn = new("中国語簡体字中国", Iso639.zh, Iso15924.Hans, Iso3166.CN);
    public static LanguageTag ZhHantHk = new("中国語簡体字香港", Iso639.zh, Iso15924.Hant, Iso3166.HK);
    public static LanguageTag ZhHantTw = new("中国語簡体字台湾", Iso639.zh, Iso15924.Hant, Iso3166.TW);

    /// <summary>
    /// Region is checked before script: zh-Hant-CN resolves to ZhHansCn, zh-Hant to ZhHantTw, and
    /// bare zh or an unlisted region to ZhHansCn. Non-Chinese tags come back unchanged.
    /// </summary>
    public static LanguageTag ResolveAlias(this LanguageTag tag)
    {
        if (!tag.Language.Equals(Iso639.zh))
            return tag;
        if (tag.Region?.Equals(Iso3166.CN) is true)
            return ZhHansCn;
        if (tag.Region?.Equals(Iso3166.HK) is true)
            return ZhHantHk;
        if (tag.Region?.Equals(Iso3166.TW) is true)
            return ZhHantTw;
        if (tag.Script?.Equals(Iso15924.Hans) is true)
            return ZhHansCn;
        if (tag.Script?.Equals(Iso15924.Hant) is true)
            return ZhHantTw;
        return ZhHansCn;
    }
    #endregion

    /// <summary>
    /// For example, [en-GB, en-US] becomes en, en-US, en-GB: the roots are added, duplicates are
    /// dropped, and Order sorts through CompareTo.
    /// </summary>
    public static IEnumerable<LanguageTag> FillVariants(this IEnumerable<LanguageTag> source)
    {
        return source
            .SelectMany(x => x.GetVariants())
            .Distinct(LanguageTagEqualityComparer.Instance)
            .Order();
    }

    /// <summary>
    /// Groups by language, so [en-US, de-DE, de-AT] gives en, de-DE, de-AT: only a language with
    /// two or more variants keeps them, and Chinese groups are always kept whole.
    /// </summary>
    public static IEnumerable<LanguageTag> IgnoreVariants(this IEnumerable<LanguageTag> source)
    {
        return source
            .GroupBy(x => x, LanguageTagLanguageEqualityComparer.Instance)
            .SelectMany(LanguageTags);

        IEnumerable<LanguageTag> LanguageTags(IGrouping<LanguageTag, LanguageTag> group)
        {
            if (group.Key.LanguageEquals(Iso639.zh))
                return group;
            var readOnlyList = group.ToReadOnlyList();
            if (readOnlyList.Count(l => !l.IsLanguageOnly) >= 2)
                return readOnlyList;
            return new[] {group.Key.GetRoot()};
        }
    }

    /// <summary>
    /// Returns an exact match at once. Otherwise it returns the first tag with the highest score,
    /// because a later tie doesn't replace it, or null if no tag scores.
    /// </summary>
    public static LanguageTag? Match(this IEnumerable<LanguageTag> languageTags, LanguageTag match)
    {
        (int level, LanguageTag tag)? pair = null;
        foreach (var tag in languageTags)
        {
            var level = tag.Match(match);
            if (level <= 0)
                continue;
            if (level == 3)
                return tag;
            if (pair is null)
                pair = (level, tag);
            else if (pair.Value.level < level)
                pair = (level, tag);
        }

        return pair?.tag;
    }

    public static LanguageTag? Match(this IEnumerable<LanguageTag> languageTags, string language)
    {
        var match = LanguageTag.Parse(language);
        return Match(languageTags, match);
    }
}
