/*
 * Treats tags as equal when their languages are equal and their scripts are both null or equal,
 * ignoring region. The hash combines language and script, matching that rule.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Cydevex.Extensions.Languages;

public sealed class LanguageTagLanguageScriptEqualityComparer : EqualityComparer<LanguageTag>
{
    public static LanguageTagLanguageScriptEqualityComparer Instance { get; } = new();

    #region EqualityComparer<LanguageTag> Overrides
    /// <summary>
    /// Determines whether the specified objects are equal.
    /// </summary>
    /// <returns><c>true</c> if the specified objects are equal; otherwise, <c>false</c>.</returns>
    public override bool Equals(LanguageTag? x, LanguageTag? y)
    {
        if (ReferenceEquals(x, y))
            return true;
        if (x is null || y is null)
            return false;
        if (!x.Language.Equals(y.Language))
            return false;
        // This catches two null scripts, so en-US equals en-GB, and zh-Hant-TW equals zh-Hant-HK
        // through the final script check.
        if (ReferenceEquals(x.Script, y.Script))
            return true;
        if (x.Script is null)
            return false;
        if (y.Script is null)
            return false;
        return x.Script.Equals(y.Script);
    }

    public override int GetHashCode([DisallowNull] LanguageTag obj)
    {
        return HashCode.Combine(obj.Language, obj.Script);
    }
    #endregion
}
