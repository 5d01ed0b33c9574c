using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.Text;

namespace Cydevex.Voices.HitVoice.Symbol;

/// <summary>
/// Reads, checks and repairs phonetic symbol strings with the element table of
/// <see cref="HitVoiceSymElement"/>.
/// </summary>
public static partial class HitVoiceSymbolHelper
{
    /// <summary>
    /// Runs of valid symbols. Alternation picks the first branch that matches, so each apostrophe
    /// form comes before its bare form and longer kana before their prefixes.
    /// </summary>
    [GeneratedRegex("(?:(?:ﾋﾟ>')|(?:ﾌﾟ>')|(?:ｳﾞｧ')|(?:ｳﾞｨ')|(?:ｳﾞｪ')|(?:ｳﾞｫ')|(?:ｷﾞｬ')|(?:ｷﾞｭ')|(?:ｷﾞｮ')|(?:ｷﾟｬ')|(?:ｷﾟｭ')|(?:ｷﾟｮ')|(?:ｼｭ>')|(?:ｼﾞｬ')|(?:ｼﾞｭ')|(?:ｼﾞｪ')|(?:ｼﾞｮ')|(?:ﾃﾞｨ')|(?:ﾃﾞｭ')|(?:ﾄﾞｩ')|(?:ﾋﾞｬ')|(?:ﾋﾞｭ')|(?:ﾋﾞｮ')|(?:ﾋﾟｬ')|(?:ﾋﾟｭ')|(?:ﾋﾟｮ')|(?:ｸﾞｧ')|(?:ｽﾞｨ')|(?:ｷ>')|(?:ｸ>')|(?:ｶﾞ')|(?:ｷﾞ')|(?:ｸﾞ')|(?:ｹﾞ')|(?:ｺﾞ')|(?:ｶﾟ')|(?:ｷﾟ')|(?:ｸﾟ')|(?:ｹﾟ')|(?:ｺﾟ')|(?:ｼ>')|(?:ｽ>')|(?:ｻﾞ')|(?:ｼﾞ')|(?:ｽﾞ')|(?:ｾﾞ')|(?:ｿﾞ')|(?:ﾁ>')|(?:ﾂ>')|(?:ﾀﾞ')|(?:ﾁﾞ')|(?:ﾂﾞ')|(?:ﾃﾞ')|(?:ﾄﾞ')|(?:ﾋ>')|(?:ﾌ>')|(?:ﾊﾞ')|(?:ﾋﾞ')|(?:ﾌﾞ')|(?:ﾍﾞ')|(?:ﾎﾞ')|(?:ﾊﾟ')|(?:ﾋﾟ')|(?:ﾌﾟ')|(?:ﾍﾟ')|(?:ﾎﾟ')|(?:ｲｪ')|(?:ｳｧ')|(?:ｳｨ')|(?:ｳｪ')|(?:ｳｫ')|(?:ﾌｧ')|(?:ﾌｨ')|(?:ﾌｭ')|(?:ﾌｪ')|(?:ﾌｫ')|(?:ｳﾞ')|(?:ｷｬ')|(?:ｷｭ')|(?:ｷｮ')|(?:ｼｬ')|(?:ｼｭ')|(?:ｼｪ')|(?:ｼｮ')|(?:ﾁｬ')|(?:ﾁｭ')|(?:ﾁｪ')|(?:ﾁｮ')|(?:ﾂｧ')|(?:ﾂｨ')|(?:ﾂｪ')|(?:ﾂｫ')|(?:ﾃｨ')|(?:ﾃｭ')|(?:ﾄｩ')|(?:ﾆｬ')|(?:ﾆｭ')|(?:ﾆｮ')|(?:ﾋｬ')|(?:ﾋｭ')|(?:ﾋｪ')|(?:ﾋｮ')|(?:ﾐｬ')|(?:ﾐｭ')|(?:ﾐｮ')|(?:ﾘｬ')|(?:ﾘｭ')|(?:ﾘｮ')|(?:ｸｧ')|(?:ｸｨ')|(?:ｸｪ')|(?:ｸｫ')|(?:ｽｨ')|(?:ｰ')|(?:ｯ')|(?:ﾝ')|(?:ｱ')|(?:ｲ')|(?:ｳ')|(?:ｴ')|(?:ｵ')|(?:ｶ')|(?:ｷ')|(?:ｸ')|(?:ｹ')|(?:ｺ')|(?:ｻ')|(?:ｼ')|(?:ｽ')|(?:ｾ')|(?:ｿ')|(?:ﾀ')|(?:ﾁ')|(?:ﾂ')|(?:ﾃ')|(?:ﾄ')|(?:ﾅ')|(?:ﾆ')|(?:ﾇ')|(?:ﾈ')|(?:ﾉ')|(?:ﾊ')|(?:ﾋ')|(?:ﾌ')|(?:ﾍ')|(?:ﾎ')|(?:ﾏ')|(?:ﾐ')|(?:ﾑ')|(?:ﾒ')|(?:ﾓ')|(?:ﾔ')|(?:ﾕ')|(?:ﾖ')|(?:ﾗ')|(?:ﾘ')|(?:ﾙ')|(?:ﾚ')|(?:ﾛ')|(?:ﾜ')|(?:ｦ')|(?:ﾋﾟ>)|(?:ﾌﾟ>)|(?:ｳﾞｧ)|(?:ｳﾞｨ)|(?:ｳﾞｪ)|(?:ｳﾞｫ)|(?:ｷﾞｬ)|(?:ｷﾞｭ)|(?:ｷﾞｮ)|(?:ｷﾟｬ)|(?:ｷﾟｭ)|(?:ｷﾟｮ)|(?:ｼｭ>)|(?:ｼﾞｬ)|(?:ｼﾞｭ)|(?:ｼﾞｪ)|(?:ｼﾞｮ)|(?:ﾃﾞｨ)|(?:ﾃﾞｭ)|(?:ﾄﾞｩ)|(?:ﾋﾞｬ)|(?:ﾋﾞｭ)|(?:ﾋﾞｮ)|(?:ﾋﾟｬ)|(?:ﾋﾟｭ)|(?:ﾋﾟｮ)|(?:ｸﾞｧ)|(?:ｽﾞｨ)|(?:ｷ>)|(?:ｸ>)|(?:ｶﾞ)|(?:ｷﾞ)|(?:ｸﾞ)|(?:ｹﾞ)|(?:ｺﾞ)|(?:ｶﾟ)|(?:ｷﾟ)|(?:ｸﾟ)|(?:ｹﾟ)|(?:ｺﾟ)|(?:ｼ>)|(?:ｽ>)|(?:ｻﾞ)|(?:ｼﾞ)|(?:ｽﾞ)|(?:ｾﾞ)|(?:ｿﾞ)|(?:ﾁ>)|(?:ﾂ>)|(?:ﾀﾞ)|(?:ﾁﾞ)|(?:ﾂﾞ)|(?:ﾃﾞ)|(?:ﾄﾞ)|(?:ﾋ>)|(?:ﾌ>)|(?:ﾊﾞ)|(?:ﾋﾞ)|(?:ﾌﾞ)|(?:ﾍﾞ)|(?:ﾎﾞ)|(?:ﾊﾟ)|(?:ﾋﾟ)|(?:ﾌﾟ)|(?:ﾍﾟ)|(?:ﾎﾟ)|(?:ｲｪ)|(?:ｳｧ)|(?:ｳｨ)|(?:ｳｪ)|(?:ｳｫ)|(?:ﾌｧ)|(?:ﾌｨ)|(?:ﾌｭ)|(?:ﾌｪ)|(?:ﾌｫ)|(?:ｳﾞ)|(?:ｷｬ)|(?:ｷｭ)|(?:ｷｮ)|(?:ｼｬ)|(?:ｼｭ)|(?:ｼｪ)|(?:ｼｮ)|(?:ﾁｬ)|(?:ﾁｭ)|(?:ﾁｪ)|(?:ﾁｮ)|(?:ﾂｧ)|(?:ﾂｨ)|(?:ﾂｪ)|(?:ﾂｫ)|(?:ﾃｨ)|(?:ﾃｭ)|(?:ﾄｩ)|(?:ﾆｬ)|(?:ﾆｭ)|(?:ﾆｮ)|(?:ﾋｬ)|(?:ﾋｭ)|(?:ﾋｪ)|(?:ﾋｮ)|(?:ﾐｬ)|(?:ﾐｭ)|(?:ﾐｮ)|(?:ﾘｬ)|(?:ﾘｭ)|(?:ﾘｮ)|(?:ｸｧ)|(?:ｸｨ)|(?:ｸｪ)|(?:ｸｫ)|(?:ｽｨ)|(?:ｰ)|(?:ｯ)|(?:ﾝ)|(?:ｱ)|(?:ｲ)|(?:ｳ)|(?:ｴ)|(?:ｵ)|(?:ｶ)|(?:ｷ)|(?:ｸ)|(?:ｹ)|(?:ｺ)|(?:ｻ)|(?:ｼ)|(?:ｽ)|(?:ｾ)|(?:ｿ)|(?:ﾀ)|(?:ﾁ)|(?:ﾂ)|(?:ﾃ)|(?:ﾄ)|(?:ﾅ)|(?:ﾆ)|(?:ﾇ)|(?:ﾈ)|(?:ﾉ)|(?:ﾊ)|(?:ﾋ)|(?:ﾌ)|(?:ﾍ)|(?:ﾎ)|(?:ﾏ)|(?:ﾐ)|(?:ﾑ)|(?:ﾒ)|(?:ﾓ)|(?:ﾔ)|(?:ﾕ)|(?:ﾖ)|(?:ﾗ)|(?:ﾘ)|(?:ﾙ)|(?:ﾚ)|(?:ﾛ)|(?:ﾜ)|(?:ｦ)|(?:S0)|(?:S1)|(?:S2)|(?:S3)|(?:S4)|(?:S5)|(?:S6)|(?:S7)|(?:S8)|(?:S9)|(?:P0)|(?:P1)|(?:P2)|(?:P3)|(?:P4)|(?:P5)|(?:P6)|(?:P7)|(?:P8)|(?:P9)|(?:F0)|(?:F1)|(?:F2)|(?:F3)|(?:F4)|(?:F5)|(?:F6)|(?:F7)|(?:F8)|(?:F9)|(?:0)|(?:1)|(?:2)|(?:3)|(?:4)|(?:5)|(?:6)|(?:7)|(?:8)|(?:9)|(?:\\|)|(?:/)|(?:\\.)|(?:\\?))+", RegexOptions.ExplicitCapture | RegexOptions.Compiled)]
    private static partial Regex KanaRegex();

    /// <summary>
    /// Mora values, longest first, so "ｷﾞｬ" is tried before "ｷﾞ" and "ｷ".
    /// </summary>
    private static readonly string[] Moras = HitVoiceSymElement.All
        .Where(x => x.Group is not (HitVoiceSymElementGroup.Accent or HitVoiceSymElementGroup.Splitter or HitVoiceSymElementGroup.UnVoice
            or HitVoiceSymElementGroup.Eol or HitVoiceSymElementGroup.Pause or HitVoiceSymElementGroup.Speed or HitVoiceSymElementGroup.Pitch))
        .Select(x => x.Value)
        .OrderByDescending(x => x.Length)
        .ToArray();

    /// <summary>
    /// Splits a symbol string into elements. Text that is no symbol, an accent not after a mora and
    /// a phrase property not at the start or after a phrase splitter are reported as errors.
    /// </summary>
    public static HitVoiceSymbolTokenizeResult Tokenize(string sym)
    {
        var elements = new List<IHitVoiceSymbolElement>();
        var errors = new List<HitVoiceSymbolError>();

        for (var i = 0; i < sym.Length;)
        {
            var c = sym[i];
            var previous = elements.LastOrDefault();
            if (c == '|')
            {
                elements.Add(new HitVoiceSymbolPhraseSplitter());
                i++;
            }
            else if (c == '/')
            {
                elements.Add(new HitVoiceSymbolWordSplitter());
                i++;
            }
            else if (c is '.' or '?')
            {
                elements.Add(new HitVoiceSymbolEol(new StringSegment(sym, i, 1)));
                i++;
            }
            else if (c == '\'')
            {
                if (previous is HitVoiceSymbolMora { HasAccent: false } mora) mora.HasAccent = true;
                else errors.Add(new(new StringSegment(sym, i, 1), "アクセント記号はモーラの後にのみ置けます。"));
                i++;
            }
            else if (char.IsAsciiDigit(c) || (c is 'S' or 'P' or 'F' && i + 1 < sym.Length && char.IsAsciiDigit(sym[i + 1])))
            {
                var length = char.IsAsciiDigit(c) ? 1 : 2;
                if (previous is null or HitVoiceSymbolPhraseSplitter or HitVoiceSymbolPhraseProperty or HitVoiceSymbolEol)
                    elements.Add(new HitVoiceSymbolPhraseProperty(sym.Substring(i, length)));
                else errors.Add(new(new StringSegment(sym, i, length), "先頭かフレーズ区切りの後にのみ置けます。"));
                i += length;
            }
            else if (Moras.FirstOrDefault(x => string.CompareOrdinal(sym, i, x, 0, x.Length) == 0) is { } value)
            {
                elements.Add(new HitVoiceSymbolMora(value, false));
                i += value.Length;
            }
            else
            {
                errors.Add(new(new StringSegment(sym, i, 1), "発音記号として使えない文字です。"));
                i++;
            }
        }

        return new HitVoiceSymbolTokenizeResult(elements, errors);
    }

    /// <summary>
    /// Errors of a symbol string; empty when it can be read. An empty string and a string without a
    /// sentence end (&quot;.&quot; or &quot;?&quot;) at the end are errors too.
    /// </summary>
    public static IReadOnlyList<HitVoiceSymbolError> Validate(string? sym)
    {
        if (string.IsNullOrEmpty(sym)) return [new(new StringSegment(""), "発音記号列が空です。")];
        var errors = Tokenize(sym).Errors.ToList();
        if (sym[^1] is not ('.' or '?')) errors.Add(new(new StringSegment(sym, sym.Length - 1, 1), "文末記号（.または?）で終わっていません。"));
        return errors;
    }

    /// <summary>
    /// Makes a symbol string from a reading or a broken symbol string: kana become half-width,
    /// 、 a phrase splitter, 。 and ！ a sentence end, ？ a question end; what is no symbol is dropped,
    /// and a sentence end is added when missing.
    /// </summary>
    public static string FixSym(string? source)
    {
        var builder = new StringBuilder();
        foreach (var c in source ?? "")
        {
            builder.Append(c switch
            {
                >= '\u3041' and <= '\u3096' => (char)(c + 0x60),
                '、' or '，' or '､' => '|',
                '。' or '．' or '！' or '!' or '｡' => '.',
                '？' => '?',
                _ => c,
            });
        }

        return EnsureEol(string.Concat(KanaRegex().Matches(builder.ToString().ToHankakuKana()).Select(x => x.Value)));
    }

    /// <summary>
    /// Adds &quot;.&quot; unless the string already ends with a sentence end.
    /// </summary>
    public static string EnsureEol(string sym) => sym.Length > 0 && sym[^1] is ('.' or '?') ? sym : sym + ".";

    /// <summary>
    /// Drops the pause digits, keeping speed, pitch and intonation codes.
    /// </summary>
    public static string TrimPause(string sym)
    {
        var (elements, errors) = Tokenize(sym);
        if (errors.Count > 0) return sym;
        return string.Concat(elements.Where(x => x is not HitVoiceSymbolPhraseProperty { Value.Length: 1 }).Select(x => x.Text));
    }
}
