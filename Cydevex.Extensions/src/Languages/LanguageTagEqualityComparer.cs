/*
 * Provides one shared comparer instance for LanguageTag sets and dictionaries, adding null
 * handling around the tag's own equality and hash.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;

namespace Cydevex.Extensions.Languages;

/// <summary>
/// Delegates to LanguageTag.Equals, so alias-equal Chinese tags compare equal here and hash alike.
/// </summary>
public sealed class LanguageTagEqualityComparer : IEqualityComparer<LanguageTag>
{
    public static LanguageTagEqualityComparer Instance { get; } = new();

    #region IEqualityComparer<LanguageTag> interface
    public bool Equals(LanguageTag? x, LanguageTag? y)
    {
        // Two nulls count as equal here, so a single null afterwards means unequal.
        if (ReferenceEquals(x, y))
            return true;
        if (x is null)
            return false;
        if (y is null)
            return false;
        return x.Equals(y);
    }

    public int GetHashCode([DisallowNull] LanguageTag obj)
    {
        return obj.GetHashCode();
    }
    #endregion
}
