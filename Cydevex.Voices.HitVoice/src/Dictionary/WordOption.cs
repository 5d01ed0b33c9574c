/*
 * Holds seven integer options for a dictionary word and converts them to and from a
 * seven-character digit string, one digit per option in declaration order. Decode falls back to an
 * all-zero value for any input it cannot read.
 */
using System.Linq;

namespace Cydevex.Voices.HitVoice.Dictionary;

public struct WordOption(int futsuOpt1, int futsuOpt2, int futsuOpt3, int koyuOpt1, int keiyoOpt1, int doshiKaOpt1, int doshiRaOpt1)
{
    /// <summary>
    /// Chains to all zeros, and every branch below only writes zero again, so the result is all
    /// zeros for any hinshi.
    /// </summary>
    public WordOption(HitVoiceHinshi hinshi) : this(0, 0, 0, 0, 0, 0, 0)
    {
        if (hinshi != HitVoiceHinshi.普通名詞)
        {
            FutsuOpt1 = 0;
            FutsuOpt2 = 0;
            FutsuOpt3 = 0;
        }

        if (hinshi != HitVoiceHinshi.固有名詞)
        {
            KoyuOpt1 = 0;
        }

        if (hinshi != HitVoiceHinshi.形容動詞)
        {
            KoyuOpt1 = 0;
        }

        if (hinshi != HitVoiceHinshi.動詞)
        {
            DoshiKaOpt1 = 0;
            DoshiRaOpt1 = 0;
        }
    }

    public WordOption() : this(0, 0, 0, 0, 0, 0, 0)
    {
    }

    public int FutsuOpt1 { get; init; } = futsuOpt1;

    public int FutsuOpt2 { get; init; } = futsuOpt2;

    public int FutsuOpt3 { get; init; } = futsuOpt3;

    public int KoyuOpt1 { get; init; } = koyuOpt1;

    public int KeiyoOpt1 { get; init; } = keiyoOpt1;

    public int DoshiKaOpt1 { get; init; } = doshiKaOpt1;

    public int DoshiRaOpt1 { get; init; } = doshiRaOpt1;

    /// <summary>
    /// フォーマットは[FutsuOpt1][FUtsuOpt2][FutsuOpt3][KoyuOpt1][KeiyoOpt1][DoshiKaOpt1][DoshiRaOpt1]
    /// </summary>
    public string Encode() => $"{FutsuOpt1}" +
                              $"{FutsuOpt2}" +
                              $"{FutsuOpt3}" +
                              $"{KoyuOpt1}" +
                              $"{KeiyoOpt1}" +
                              $"{DoshiKaOpt1}" +
                              $"{DoshiRaOpt1}";

    /// <summary>
    /// Example: "1020000" gives FutsuOpt1 1, FutsuOpt3 2 and all other options 0. A null string
    /// throws on Length before any check.
    /// </summary>
    public static WordOption Decode(string self)
    {
        if (self.Length != 7)
        {
            return new(HitVoiceHinshi.普通名詞);
        }

        // char.IsDigit also accepts other Unicode decimal digits, such as full-width ones, and
        // GetNumericValue reads their values too.
        if (!self.All(char.IsDigit))
        {
            return new(HitVoiceHinshi.普通名詞);
        }

        var futsuOpt1 = (int)char.GetNumericValue(self, 0);
        var futsuOpt2 = (int)char.GetNumericValue(self, 1);
        var futsuOpt3 = (int)char.GetNumericValue(self, 2);
        var koyuOpt1 = (int)char.GetNumericValue(self, 3);
        var keiyoOpt1 = (int)char.GetNumericValue(self, 4);
        var doshiKaOpt1 = (int)char.GetNumericValue(self, 5);
        var doshiRaOpt1 = (int)char.GetNumericValue(self, 6);

        return new(futsuOpt1, futsuOpt2, futsuOpt3, koyuOpt1, keiyoOpt1, doshiKaOpt1, doshiRaOpt1);
    }
}
