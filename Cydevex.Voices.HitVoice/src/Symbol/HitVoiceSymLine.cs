/*
 * Splits a segment of symbol elements into phrases at phrase splitter elements, and each phrase
 * into words at word splitter elements, building each level as segments over its parent's elements
 * and joining element texts into Text. All splitting runs eagerly in constructors, so a line's
 * whole tree exists once it is built.
 */
namespace Cydevex.Voices.HitVoice.Symbol;

using System.Linq;
using Cydevex.Extensions.Collections;
using Cydevex.Extensions.Linq;

public sealed class HitVoiceSymLine
{
    public HitVoiceSymLine(ReadOnlyListSegment<IHitVoiceSymbolElement> line)
    {
        Line = line;
        Text = Line.Select(x => x.Text).JoinString();
        Phrases = EnumeratePhrases().ToArray();
    }

    public ReadOnlyListSegment<IHitVoiceSymbolElement> Line
    {
        get;
    }

    public string Text
    {
        get;
    }

    public HitVoiceSymPhrase[] Phrases
    {
        get;
    }

    /// <summary>
    /// A splitter closes the phrase it ends, so it stays as that phrase's last element: [a, S, b]
    /// gives [a, S] and [b].
    /// </summary>
    private System.Collections.Generic.IEnumerable<HitVoiceSymPhrase> EnumeratePhrases()
    {
        var p = 0;

        for (var i = 0; i < Line.Count; i++)
        {
            if (i != 0)
            {
                if (Line[i - 1] is HitVoiceSymbolPhraseSplitter)
                {
                    yield return new(new(Line, p, i - p));

                    p = i;
                }
            }
        }

        // Emits the remaining tail; a trailing splitter or an empty line adds no empty phrase.
        if (Line.Count - p > 0)
        {
            yield return new(new(Line, p, Line.Count - p));
        }
    }
}

public sealed class HitVoiceSymPhrase
{
    public HitVoiceSymPhrase(ReadOnlyListSegment<IHitVoiceSymbolElement> phrase)
    {
        Phrase = phrase;
        Text = Phrase.Select(x => x.Text).JoinString();
        Words = EnumerateWords().ToArray();
    }

    public ReadOnlyListSegment<IHitVoiceSymbolElement> Phrase
    {
        get;
    }

    public string Text
    {
        get;
    }

    public HitVoiceSymWord[] Words
    {
        get;
    }

    /// <summary>
    /// Same split as EnumeratePhrases, cutting after each word splitter element.
    /// </summary>
    private System.Collections.Generic.IEnumerable<HitVoiceSymWord> EnumerateWords()
    {
        var p = 0;

        for (var i = 0; i < Phrase.Count; i++)
        {
            if (i != 0)
            {
                if (Phrase[i - 1] is HitVoiceSymbolWordSplitter)
                {
                    yield return new(new(Phrase, p, i - p));

                    p = i;
                }
            }
        }

        if (Phrase.Count - p > 0)
        {
            yield return new(new(Phrase, p, Phrase.Count - p));
        }
    }
}

public sealed class HitVoiceSymWord
{
    /// <summary>
    /// A word's elements are taken as its moras without further splitting.
    /// </summary>
    public HitVoiceSymWord(ReadOnlyListSegment<IHitVoiceSymbolElement> moras)
    {
        Moras = moras;
        Text = Moras.Select(x => x.Text).JoinString();
    }

    public ReadOnlyListSegment<IHitVoiceSymbolElement> Moras
    {
        get;
    }

    public string Text
    {
        get;
    }
}
