/*
 * Treats tags as equal when their Iso639 languages are equal, ignoring script and region. It
 * hashes only the language, so equal tags hash alike; IgnoreVariants groups by this comparer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Cydevex.Extensions.Languages;

public sealed class LanguageTagLanguageEqualityComparer : EqualityComparer<LanguageTag>
{
    public static LanguageTagLanguageEqualityComparer Instance { get; } = new();

    #region EqualityComparer<LanguageTag> Overrides
    public override bool Equals(LanguageTag? x, LanguageTag? y)
    {
        if (ReferenceEquals(x, y))
            return true;
        if (x is null || y is null)
            return false;
        return x.Language.Equals(y.Language);
    }

    public override int GetHashCode([DisallowNull] LanguageTag obj)
    {
        return HashCode.Combine(obj.Language);
    }
    #endregion
}
