using System.Text;

namespace Cydevex.Extensions.Text;

/// <summary>
/// Width conversions of Japanese text: ASCII letters, digits, symbols and space (ToZenkaku /
/// ToHankaku) and katakana (ToZenkakuKana / ToHankakuKana, voiced marks joined or split); kana
/// kind (ToHiragana / ToKatakana) and voiced marks joined to full-width kana (ToPadding).
/// </summary>
public static class KanaEx
{
    // Half-width katakana U+FF61-U+FF9F in code order, as full-width characters.
    private const string WideKana = "。「」、・ヲァィゥェォャュョッーアイウエオカキクケコサシスセソタチツテトナニヌネノハヒフヘホマミムメモヤユヨラリルレロワン゛゜";

    // ァ (U+30A1) to ヶ (U+30F6) and ぁ (U+3041) to ゖ (U+3096) are the same kana in the same order.
    private const char KatakanaFirst = 'ァ';
    private const char KatakanaLast = 'ヶ';
    private const char HiraganaFirst = 'ぁ';
    private const char HiraganaLast = 'ゖ';
    private const int Shift = KatakanaFirst - HiraganaFirst;

    public static string ToZenkaku(this string self)
    {
        var builder = new StringBuilder(self.Length);
        foreach (var c in self)
        {
            builder.Append(c switch
            {
                ' ' => '\u3000',
                >= '!' and <= '~' => (char)(c - '!' + '！'),
                _ => c,
            });
        }
        return builder.ToString();
    }

    public static string ToHankaku(this string self)
    {
        var builder = new StringBuilder(self.Length);
        foreach (var c in self)
        {
            builder.Append(c switch
            {
                '\u3000' => ' ',
                >= '！' and <= '～' => (char)(c - '！' + '!'),
                _ => c,
            });
        }
        return builder.ToString();
    }

    /// <summary>
    /// "ｶﾞ" becomes "ガ" and "ﾊﾟ" becomes "パ".
    /// </summary>
    public static string ToZenkakuKana(this string self)
    {
        var builder = new StringBuilder(self.Length);
        for (var i = 0; i < self.Length; i++)
        {
            var c = self[i];
            if (c is < '\uFF61' or > '\uFF9F')
            {
                builder.Append(c);
                continue;
            }

            var wide = WideKana[c - '\uFF61'];
            var next = i + 1 < self.Length ? self[i + 1] : '\0';
            if (next == 'ﾞ' && wide == 'ウ') { builder.Append('ヴ'); i++; }
            else if (next == 'ﾞ' && "カキクケコサシスセソタチツテトハヒフヘホ".Contains(wide)) { builder.Append((char)(wide + 1)); i++; }
            else if (next == 'ﾟ' && "ハヒフヘホ".Contains(wide)) { builder.Append((char)(wide + 2)); i++; }
            else builder.Append(wide);
        }
        return builder.ToString();
    }

    /// <summary>
    /// "ガ" becomes "ｶﾞ" and "パ" becomes "ﾊﾟ"; katakana with no half-width form are kept.
    /// </summary>
    public static string ToHankakuKana(this string self)
    {
        var builder = new StringBuilder(self.Length);
        foreach (var c in self)
        {
            var index = WideKana.IndexOf(c);
            if (index >= 0) builder.Append((char)('\uFF61' + index));
            else if (c == 'ヴ') builder.Append("ｳﾞ");
            else if (WideKana.IndexOf((char)(c - 1)) is var voiced and >= 0 && "ガギグゲゴザジズゼゾダヂヅデドバビブベボ".Contains(c)) builder.Append((char)('\uFF61' + voiced)).Append('ﾞ');
            else if (WideKana.IndexOf((char)(c - 2)) is var semi and >= 0 && "パピプペポ".Contains(c)) builder.Append((char)('\uFF61' + semi)).Append('ﾟ');
            else builder.Append(c);
        }
        return builder.ToString();
    }

    /// <summary>
    /// Turns katakana into hiragana; ヷ to ヺ, ー and every other char stay as they are.
    /// </summary>
    public static string ToHiragana(this string self)
    {
        return string.Create(self.Length, self, static (span, source) =>
        {
            for (var i = 0; i < span.Length; i++)
            {
                var c = source[i];
                span[i] = c is >= KatakanaFirst and <= KatakanaLast ? (char)(c - Shift) : c;
            }
        });
    }

    /// <summary>
    /// Turns hiragana into katakana; every other char stays as it is.
    /// </summary>
    public static string ToKatakana(this string self)
    {
        return string.Create(self.Length, self, static (span, source) =>
        {
            for (var i = 0; i < span.Length; i++)
            {
                var c = source[i];
                span[i] = c is >= HiraganaFirst and <= HiraganaLast ? (char)(c + Shift) : c;
            }
        });
    }

    /// <summary>
    /// Joins a voiced or semi-voiced sound mark (゛゜ or the combining ones) to the kana before it:
    /// "カ゛" becomes "ガ" and "ハ゜" becomes "パ"; a mark with no such kana before it is kept.
    /// </summary>
    public static string ToPadding(this string self)
    {
        var builder = new StringBuilder(self.Length);
        foreach (var c in self)
        {
            var mark = c switch { '゛' or '\u3099' => '\u3099', '゜' or '\u309A' => '\u309A', _ => '\0' };
            var joined = mark != '\0' && builder.Length > 0 ? string.Concat(builder[^1], mark).Normalize(NormalizationForm.FormC) : "";
            if (joined.Length == 1) builder[^1] = joined[0];
            else builder.Append(c);
        }
        return builder.ToString();
    }
}
