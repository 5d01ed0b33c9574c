/*
 * Orders language tags by preference: first by language, then script, then region, each ranked by
 * its index in KnownLanguages, KnownScripts or KnownRegions. Listed entries sort before unlisted
 * ones, and unlisted ones are compared by code ignoring case. An absent or empty part sorts first.
 * The string overload parses both strings and delegates to the tag overload, and
 * LanguageTag.CompareTo uses Default. A full tie is broken by comparing the Value strings ignoring
 * case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cydevex.Extensions.Collections;
using Cydevex.Extensions.Text;

namespace Cydevex.Extensions.Languages;

public sealed class LanguagePriority : IComparer<string>, IComparer<LanguageTag>
{
    /// <summary>
    /// Lower index sorts earlier, so ja (0) comes before en (1), Hans before Hant, and US before GB
    /// before FR.
    /// </summary>
    public static LanguagePriority Default { get; } = new()
    {
        KnownLanguages =
        [
            Iso639.ja, Iso639.en, Iso639.zh, Iso639.ko, Iso639.de, Iso639.fr, Iso639.es, Iso639.pt, Iso639.it, Iso639.vi,
            Iso639.th, Iso639.id,
        ],
        KnownScripts = [Iso15924.Hans, Iso15924.Hant,
        ],
        KnownRegions = [Iso3166.US, Iso3166.GB, Iso3166.FR, Iso3166.CA, Iso3166.PT, Iso3166.BR, Iso3166.CN, Iso3166.HK, Iso3166.TW,
        ],
    };

    /// <summary>
    /// Same lists without ja, so Japanese is unlisted here and sorts after every listed language,
    /// among the other unlisted codes by code.
    /// </summary>
    public static LanguagePriority ForeignLanguages { get; } = new()
    {
        KnownLanguages =
        [
            Iso639.en, Iso639.zh, Iso639.ko, Iso639.de, Iso639.fr, Iso639.es, Iso639.pt, Iso639.it, Iso639.vi, Iso639.th,
            Iso639.id,
        ],
        KnownScripts = [Iso15924.Hans, Iso15924.Hant,
        ],
        KnownRegions = [Iso3166.US, Iso3166.GB, Iso3166.FR, Iso3166.CA, Iso3166.PT, Iso3166.BR, Iso3166.CN, Iso3166.HK, Iso3166.TW,
        ],
    };

    public required Iso639[] KnownLanguages { get; init; }
    public required Iso15924[] KnownScripts { get; init; }
    public required Iso3166[] KnownRegions { get; init; }

    /// <summary>
    /// A negative result means x sorts first. Null tags, and then tags with a blank language code,
    /// come before all others. Only the first tier that differs decides the order, so zh-Hans-TW
    /// sorts before zh-Hant-CN even though CN precedes TW in KnownRegions.
    /// </summary>
    public int Compare(LanguageTag? x, LanguageTag? y)
    {
        if (ReferenceEquals(x, y))
            return 0;
        if (y is null)
            return 1;
        if (x is null)
            return -1;
        if (x.Value.IsNullOrWhiteSpace() && y.Value.IsNullOrWhiteSpace())
            return 0;
        if (y.Language.Code.IsNullOrWhiteSpace())
            return 1;
        if (x.Language.Code.IsNullOrWhiteSpace())
            return -1;
        if (!x.Language.Code.Equals(y.Language.Code, StringComparison.InvariantCultureIgnoreCase))
            return CompareLanguage(x.Language, y.Language);
        // Null script codes take part in this test, so a tag with no script differs from a tag
        // with one, and CompareScript puts the tag with no script first.
        if (!StringComparer.InvariantCultureIgnoreCase.Equals(x.Script?.Code, y.Script?.Code))
            return CompareScript(x.Script, y.Script);
        // With Default, en sorts before en-US because it has no region, and en-US sorts before
        // en-GB because US has index 0 and GB has index 1.
        if (!StringComparer.InvariantCultureIgnoreCase.Equals(x.Region?.Code, y.Region?.Code))
            return CompareRegion(x.Region, y.Region);
        return StringComparer.InvariantCultureIgnoreCase.Compare(x.Value, y.Value);
    }

    public int Compare(string? x, string? y)
    {
        if (ReferenceEquals(x, y))
            return 0;
        if (y is null)
            return 1;
        if (x is null)
            return -1;
        // Parse always returns a tag, so the tag overload never sees null here, but each
        // comparison of strings parses both sides again.
        var tagX = LanguageTag.Parse(x);
        var tagY = LanguageTag.Parse(y);
        return Compare(tagX, tagY);
    }

    private int CompareLanguage(Iso639 x, Iso639 y)
    {
        if (x.Code.IsNullOrWhiteSpace() && y.Code.IsNullOrWhiteSpace())
            return 0;
        if (y.Code.IsNullOrWhiteSpace())
            return 1;
        if (x.Code.IsNullOrWhiteSpace())
            return -1;
        var xPriority = GetLanguagePriority(x);
        var yPriority = GetLanguagePriority(y);
        // If both are listed, the lower index wins. If only one is listed, it sorts first: an
        // unlisted x returns 1.
        if (xPriority is not null && yPriority is not null)
            return Comparer<int>.Default.Compare(xPriority.Value, yPriority.Value);
        if (yPriority is not null)
            return 1;
        if (xPriority is not null)
            return -1;
        // If neither is listed, the codes decide ignoring case, so "nl" sorts before "sv".
        return string.Compare(x.Code, y.Code, StringComparison.InvariantCultureIgnoreCase);
    }

    /// <summary>
    /// Uses the same scheme as CompareLanguage, but first puts a null script before any present
    /// one.
    /// </summary>
    private int CompareScript(Iso15924? x, Iso15924? y)
    {
        if (ReferenceEquals(x, y))
            return 0;
        if (ReferenceEquals(y, null))
            return 1;
        if (ReferenceEquals(x, null))
            return -1;
        if (x.Code.IsNullOrWhiteSpace() && y.Code.IsNullOrWhiteSpace())
            return 0;
        if (y.Code.IsNullOrWhiteSpace())
            return 1;
        if (x.Code.IsNullOrWhiteSpace())
            return -1;
        var xPriority = GetScriptPriority(x);
        var yPriority = GetScriptPriority(y);
        if (xPriority is not null && yPriority is not null)
            return Comparer<int>.Default.Compare(xPriority.Value, yPriority.Value);
        if (yPriority is not null)
            return 1;
        if (xPriority is not null)
            return -1;
        return string.Compare(x.Code, y.Code, StringComparison.InvariantCultureIgnoreCase);
    }

    /// <summary>
    /// Uses the same scheme for regions, and a null region sorts before any present one.
    /// </summary>
    private int CompareRegion(Iso3166? x, Iso3166? y)
    {
        if (ReferenceEquals(x, y))
            return 0;
        if (ReferenceEquals(y, null))
            return 1;
        if (ReferenceEquals(x, null))
            return -1;
        if (x.Code.IsNullOrWhiteSpace() && y.Code.IsNullOrWhiteSpace())
            return 0;
        if (y.Code.IsNullOrWhiteSpace())
            return 1;
        if (x.Code.IsNullOrWhiteSpace())
            return -1;
        var xPriority = GetRegionPriority(x);
        var yPriority = GetRegionPriority(y);
        if (xPriority is not null && yPriority is not null)
            return Comparer<int>.Default.Compare(xPriority.Value, yPriority.Value);
        if (yPriority is not null)
            return 1;
        if (xPriority is not null)
            return -1;
        return string.Compare(x.Code, y.Code, StringComparison.InvariantCultureIgnoreCase);
    }

    private int? GetLanguagePriority(Iso639 iso639)
    {
        // Membership uses Iso639 equality, and the position in the array is the rank.
        if (KnownLanguages.Contains(iso639))
            return KnownLanguages.IndexOf(iso639);
        return null;
    }

    private int? GetScriptPriority(Iso15924 x)
    {
        if (KnownScripts.Contains(x))
            return KnownScripts.IndexOf(x);
        return null;
    }

    private int? GetRegionPriority(Iso3166 x)
    {
        if (KnownRegions.Contains(x))
            return KnownRegions.IndexOf(x);
        return null;
    }
}
