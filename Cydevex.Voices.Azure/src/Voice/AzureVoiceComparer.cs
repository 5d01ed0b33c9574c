/*
 * Orders AzureVoiceValue entries by a chain of keys: locale, then voice type, then gender, then
 * name. Each helper returns null on a tie so that Compare falls through to the next key. Only the
 * name step can return zero for two distinct objects. One shared instance is exposed through
 * Default.
 */
using System.Collections.Generic;
using StringComparer = System.StringComparer;
using StringComparison = System.StringComparison;
using Cydevex.Extensions.Languages;
using Cydevex.Voices.Azure.Setting;

namespace Cydevex.Voices.Azure.Voice;

/// <summary>
/// Azureの声の比較
/// </summary>
sealed class AzureVoiceComparer : IComparer<AzureVoiceValue>
{
    /// <summary>
    /// <inheritdoc/>
    /// x &gt; y 時は正
    /// x &lt; y 時は負
    /// x == y 時は 0
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    public int Compare(AzureVoiceValue? x, AzureVoiceValue? y)
    {
        // The same reference, including both being null, counts as equal without checking any key.
        if (ReferenceEquals(x, y))
            return 0;

        // Null sorts before any value: a non-null x against a null y gives +1, and the reverse
        // case gives -1.
        if (y is null)
            return +1;

        if (x is null)
            return -1;

        {
            var comparedResult = CompareLocale(x, y);
            if (comparedResult.HasValue)
                return comparedResult.Value;
        }

        {
            var comparedResult = CompareVoiceType(x, y);
            if (comparedResult.HasValue)
                return comparedResult.Value;
        }

        {
            var comparedResult = CompareGender(x, y);
            if (comparedResult.HasValue)
                return comparedResult.Value;
        }

        // The final tie-break ignores case, so two values whose names differ only in case compare
        // as 0.
        return CompareName(x, y);
    }

    /// <summary>
    /// ロケール（言語
    /// </summary>
    /// <seealso cref="string.CompareTo(string?)"/>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns>異なるときのみ値を返す</returns>
    static int? CompareLocale(AzureVoiceValue x, AzureVoiceValue y)
    {
        {
            // The order from LanguagePriority.Default takes precedence over the alphabetical order
            // of the locale strings.
            var comparedResult = LanguagePriority.Default.Compare(x.Locale, y.Locale);
            if (comparedResult != 0)
                return comparedResult;
        }

        {
            // Locales that the priority leaves tied are ordered alphabetically, ignoring case.
            // Locales that differ only in case fall through as a tie.
            var comparedResult = StringComparer.OrdinalIgnoreCase.Compare(x.Locale, y.Locale);
            if (comparedResult != 0)
                return comparedResult;
        }

        return null;
    }

    /// <summary>
    /// 性別
    /// </summary>
    /// <see cref="AzureVoiceGender"/>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns>異なるときのみ値を返す</returns>
    static int? CompareGender(AzureVoiceValue x, AzureVoiceValue y)
    {
        // 女性 > 男性 > その他 保障していない値

        var compare0 = Weight(x.Gender);
        var compare1 = Weight(y.Gender);
        // The lower weight sorts first. Female (0) against Male (1) gives a negative result, so
        // female voices come before male ones, and unlisted genders (ushort.MaxValue) come last.
        var compareResult = compare0.CompareTo(compare1);
        if (compareResult != 0)
            return compareResult;
        else
            return null;

        static ushort Weight(AzureVoiceGender gender) => gender switch
        {
            AzureVoiceGender.Male => 1,
            AzureVoiceGender.Female => 0,
            _ => ushort.MaxValue,
        };
    }

    /// <summary>
    /// 声の種類
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns>異なるときのみ値を返す</returns>
    static int? CompareVoiceType(AzureVoiceValue x, AzureVoiceValue y)
    {
        // Neural > Standard > その他 保障していない値

        var compare0 = Weight(x);
        var compare1 = Weight(y);
        var compareResult = compare0.CompareTo(compare1);
        if (compareResult != 0)
            return compareResult;
        else
            return null;

        // Only these exact spellings match. A value such as "NEURAL" gets ushort.MaxValue and
        // sorts after Standard voices.
        static ushort Weight(in AzureVoiceValue value) => value.VoiceType switch
        {
            "Neural" or "neural" => 0,
            "Standard" or "standard" => 1,
            _ => ushort.MaxValue,
        };
    }

    /// <summary>
    /// 名前
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    static int CompareName(AzureVoiceValue x, AzureVoiceValue y) => string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// 既定比較子
    /// </summary>
    public static AzureVoiceComparer Default { get; } = new();
}
