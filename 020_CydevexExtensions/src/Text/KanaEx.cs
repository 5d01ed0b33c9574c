using System.Text;

namespace Cydevex.Extensions.Text;

/// <summary>
/// Width conversions of Japanese text: ASCII letters, digits, symbols and space (ToZenkaku /
/// ToHankaku) and katakana (ToZenkakuKana / ToHankakuKana, voiced marks joined or split).
/// </summary>
public static class KanaEx
{
    // Half-width katakana U+FF61-U+FF9F in code order, as full-width characters.
    private const string WideKana = "。「」、・ヲァィゥェォャュョッーアイウエオカキクケコサシスセソタチツテトナニヌネノハヒフヘホマミムメモヤユヨラリルレロワン゛゜";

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
}
