/*
 * Represents a language tag as an ISO 639 language with an optional ISO 15924 script and ISO 3166
 * region. The constructor derives the hyphenated Value and the readable DisplayString. Parse turns
 * loose text into a tag by regex extraction and lookups in the Iso tables. Equality compares Value
 * ignoring case and, for Chinese, the canonical alias from ResolveAlias, which GetHashCode also
 * hashes. Match grades partial agreement from 0 to 3, ordering delegates to
 * LanguagePriority.Default, and GetVariants and GetRoot feed the list helpers in
 * LanguageTagExtension.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using CommunityToolkit.Diagnostics;
using Cydevex.Extensions.Text;

namespace Cydevex.Extensions.Languages;

/// <summary>
/// 言語タグ
/// </summary>
/// <seealso href="https://www.ietf.org/rfc/bcp/bcp47.html">rfc3066, rfc3066bis, rfc4646, rfc4647, rfc4646bis, docyment, BCP47</seealso>
[JsonConverter(typeof(LanguageTagJsonConverter))]
public sealed class LanguageTag : IEquatable<LanguageTag>, IComparable<LanguageTag>, IComparable
{
    #region Constructor
    public LanguageTag(string original, Iso639 language, Iso15924? script, Iso3166? region)
    {
        Original = original;
        Language = language;
        Script = script;
        Region = region;
        // Value and DisplayString are fixed here from the arguments, so setting Language, Script
        // or Region later through init leaves both strings as the constructor computed them.
        Value = BuildValue(language, script, region);
        DisplayString = BuildDisplayString(language, script, region, Value);
    }
    #endregion

    #region Properties
    public string Original { get; }

    public Iso639 Language { get; init; }
    public Iso15924? Script { get; init; }
    public Iso3166? Region { get; init; }
    public string Value { get; }
    public string DisplayString { get; }
    public bool IsLanguageOnly => Script is null && Region is null;
    #endregion

    #region Methods
    public override string ToString() => DisplayString;

    public LanguageTag GetRoot() => new(Language.Code, Language, null, null);

    /// <summary>
    /// Returns null instead of a root when the tag is already a root or is Chinese, so Chinese
    /// script and region are never dropped; GetVariants follows the same zh rule.
    /// </summary>
    public LanguageTag? GetRootSafe()
    {
        if (IsLanguageOnly)
            return null;
        if (Language.Equals(Iso639.zh))
            return null;
        return GetRoot();
    }

    /// <summary>
    /// Yields the tag itself, then its bare language root if it has a script or region, unless it
    /// is Chinese. For example, en-US yields en-US and en, while zh-Hant yields only zh-Hant.
    /// </summary>
    public IEnumerable<LanguageTag> GetVariants()
    {
        yield return this;
        if (Script is not null || Region is not null)
        {
            if (Language.Equals(Iso639.zh))
                yield break;
            yield return new(Language.Code, Language, null, null);
        }
    }

    /// <advice>接頭辞</advice>
    public bool IsVariantOf(LanguageTag root)
    {
        // Only a language-only root is accepted. After that the test compares the language code
        // alone, so every tag is a variant of its own root, including the root itself.
        if (!root.IsLanguageOnly)
            ThrowHelper.ThrowArgumentException(nameof(root), "argument is not root language.");
        return LanguageEquals(root);
    }
    #endregion

    #region Build
    /// <summary>
    /// Joins the codes with hyphens and skips a script or region whose code is empty, so zh, Hant
    /// and TW give "zh-Hant-TW", and en with an empty-code region gives "en".
    /// </summary>
    internal static string BuildValue(Iso639 language, Iso15924? script, Iso3166? region)
    {
        var lang = language.Code;
        var scri = script?.Code?.Length > 0 ? ("-" + script.Code) : "";
        var regi = region?.Code?.Length > 0 ? ("-" + region.Code) : "";
        return lang + scri + regi;
    }

    /// <summary>
    /// Appends the script and region names in parentheses, each only when its code is non-empty,
    /// then the Value, so language name L with region name R and Value en-US gives "L(R) (en-US)".
    /// </summary>
    internal static string BuildDisplayString(Iso639 language, Iso15924? script, Iso3166? region, string value)
    {
        var lang = language.Name;
        var scri = script?.Code?.Length > 0 ? ("(" + script.Name + ")") : "";
        var regi = region?.Code?.Length > 0 ? ("(" + region.Name + ")") : "";
        var valu = $" ({value})";
        return lang + scri + regi + valu;
    }

    public static LanguageTag Parse(string str)
    {
#pragma warning disable CS8625
        if (str is null)
            return new(str, new("", ""), null, null);
#pragma warning restore CS8625
        // Keeps only the first run of letters with up to two hyphenated letter parts. For example,
        // " en-US;q=0.8" becomes "en-US" and "es-419" becomes "es". That trimmed text becomes
        // Original.
        str = Match(str);
        if (str.IsNullOrWhiteSpace())
            return new(str, new("", ""), null, null);
        var componentList = str.Split('-');
        if (componentList.Length == 0)
            return new(str, new("", ""), null, null);
        var componentCode = componentList[0];
        // A code that MatchLanguage doesn't find still yields a language, built from the code
        // itself.
        var language = MatchLanguage(componentCode) ?? new Iso639(componentCode, componentCode);
        var componentCode2 = (componentList.Length >= 2) ? componentList[1] : null;
        var script = (componentCode2 is null) ? null : MatchScript(componentCode2);
        // The second part counts as a script only if Iso15924 knows it. Otherwise it is tried as
        // the region and any third part is ignored: "en-US" gives region US, and "zh-Hant-TW"
        // gives script Hant and region TW.
        var componentCode3 = (script is null)
            ? ((componentList.Length >= 2) ? componentList[1] : null)
            : (componentList.Length >= 3)
                ? componentList[2]
                : null;
        // A region code missing from Iso3166.All becomes null, so "en-XX" then yields Value "en".
        var region = (componentCode3 is null) ? null : MatchRegion(componentCode3);
        return new(str, language, script, region);
    }

    internal static string Match(string s)
    {
        var m = Regex.Match(s, "[A-Za-z]+(-[A-Za-z]+)?(-[A-Za-z]+)?");
        if (m != null && m.Success)
            return m.Value;
        return "";
    }

    internal static Iso639? MatchLanguage(string s)
    {
        // Tries the keys of Iso639.All first, then each entry's Code, both ignoring case. Last it
        // takes the first entry whose Name occurs in s, and that test is case-sensitive.
        var rev = Iso639.All.FirstOrDefault(kv => kv.Key.Equals(s, StringComparison.OrdinalIgnoreCase)).Value;
        if (rev is not null)
            return rev;
        var codeEquals = Iso639.All.Values.FirstOrDefault(kv => kv.Code.Equals(s, StringComparison.OrdinalIgnoreCase));
        if (codeEquals is not null)
            return codeEquals;
        var nameContains = Iso639.All.Values.FirstOrDefault(kv => s.Contains(kv.Name));
        if (nameContains is not null)
            return nameContains;
        return null;
    }

    internal static Iso15924? MatchScript(string s)
    {
        var rev = Iso15924.All.Values.FirstOrDefault(kv => kv.Code.Equals(s, StringComparison.OrdinalIgnoreCase));
        if (rev is not null)
            return rev;
        return null;
    }

    internal static Iso3166? MatchRegion(string s)
    {
        var rev = Iso3166.All.Values.FirstOrDefault(kv => kv.Code.Equals(s, StringComparison.OrdinalIgnoreCase));
        if (rev is not null)
            return rev;
        return null;
    }

    public void Deconstruct(out Iso639 language, out Iso15924? script, out Iso3166? region)
    {
        language = Language;
        script = Script;
        region = Region;
    }
    #endregion

    #region Tags
    /// <summary>
    /// Scores closeness to tag: 3 for equal (Chinese aliases included), 2 for the same language
    /// code and the same script or no script on both, 1 for the same language code, and 0
    /// otherwise. For example, en-US against en scores 2 because neither has a script.
    /// </summary>
    public int Match(LanguageTag tag)
    {
        if (Equals(tag))
            return 3;
        if (LanguageScriptEquals(tag))
            return 2;
        if (LanguageEquals(tag.Language))
            return 1;
        return 0;
    }

    public bool Equals(LanguageTag? other)
    {
        if (other is null)
            return false;
        if (ReferenceEquals(this, other))
            return true;
        // This check covers plain case differences, such as "EN-us" against "en-US".
        if (string.Equals(Value, other.Value, StringComparison.InvariantCultureIgnoreCase))
            return true;
        // Chinese tags are also equal when they resolve to the same alias, for example "zh-TW" and
        // "zh-Hant". GetHashCode hashes the resolved alias value, so such pairs hash alike.
        if (this.ResolveAlias().Value.Equals(other.ResolveAlias().Value, StringComparison.InvariantCultureIgnoreCase))
            return true;
        return false;
    }

    public bool Equals(string? other)
    {
        if (other is null)
            return false;
        if (string.Equals(Value, other, StringComparison.InvariantCultureIgnoreCase))
            return true;
        // Also accepts the DisplayString text, then falls back to Parse, so text around a tag, as
        // in "en-US;q=0.9", still matches.
        if (string.Equals(DisplayString, other, StringComparison.InvariantCultureIgnoreCase))
            return true;
        var other2 = Parse(other);
        return Equals(other2);
    }

    public override bool Equals(object? obj) =>
        obj is LanguageTag tag
            ? Equals(tag)
            : obj is string str
                ? Equals(str)
                : false;

    /// <summary>
    /// Serves as a hash function for a particular type.
    /// </summary>
    /// <returns>
    /// A hash code for the current <see cref="T:System.Object" />.
    /// </returns>
    public override int GetHashCode() => StringComparer.InvariantCultureIgnoreCase.GetHashCode(this.ResolveAlias().Value);

    public bool LanguageEquals(LanguageTag? other)
    {
        if (other is null)
            return false;
        return Language.Code.Equals(other.Language.Code, StringComparison.InvariantCultureIgnoreCase);
    }

    public bool LanguageEquals(Iso639 other)
    {
        if (other is null)
            return false;
        return Language.Code.Equals(other.Code, StringComparison.InvariantCultureIgnoreCase);
    }

    public bool LanguageEquals(string? other)
    {
        if (other is null)
            return false;
        return Language.Code.Equals(other, StringComparison.InvariantCultureIgnoreCase);
    }

    public bool LanguageScriptEquals(LanguageTag? other)
    {
        if (other is null)
            return false;
        if (!Language.Code.Equals(other.Language.Code, StringComparison.InvariantCultureIgnoreCase))
            return false;
        if (Script is null && other.Script is null)
            return true;
        if (Script is null)
            return false;
        if (other.Script is null)
            return false;
        return Script.Code.Equals(other.Script.Code, StringComparison.InvariantCultureIgnoreCase);
    }

    /// <summary>
    /// Builds "language" or "language-Script" and leaves the tag's region out, so zh-Hant-TW
    /// matches "zh-Hant" but not "zh-Hant-TW".
    /// </summary>
    public bool LanguageScriptEquals(string? other)
    {
        if (other is null)
            return false;
        var str = Language.Code;
        if (Script?.Code?.Length > 0)
        {
            str += "-";
            str += Script.Code;
        }

        return str.Equals(other, StringComparison.InvariantCultureIgnoreCase);
    }
    #endregion

    #region IComparable<LanguageTag> Members
    /// <summary>
    /// Null sorts before this tag, and any object that is not a tag compares as equal (0).
    /// </summary>
    public int CompareTo(object? obj)
    {
        if (obj is LanguageTag tag)
            return CompareTo(tag);
        if (obj is null)
            return 1;
        return 0;
    }

    public int CompareTo(LanguageTag? other)
    {
        if (other is null)
            return 1;
        // Compares through the Value strings, which LanguagePriority.Default parses again, so the
        // order follows the Default lists.
        return LanguagePriority.Default.Compare(Value, other.Value);
    }
    #endregion
}
