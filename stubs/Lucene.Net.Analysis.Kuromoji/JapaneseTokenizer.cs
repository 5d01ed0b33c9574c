// Stands in for Lucene.Net.Analysis.Kuromoji: Lucene.Net.Analysis.Ja.JapaneseTokenizer, whose tokens come from mecab with IPADIC.
using Lucene.Net.Analysis.Ja.Dict;
using Lucene.Net.Analysis.Ja.TokenAttributes;
using Lucene.Net.Analysis.TokenAttributes;

namespace Lucene.Net.Analysis.Ja;

public sealed class JapaneseTokenizer : Tokenizer
{
    private readonly bool _discardPunctuation;
    private readonly ICharTermAttribute _termAttribute;
    private readonly IOffsetAttribute _offsetAttribute;
    private readonly IReadingAttribute _readingAttribute;
    private readonly IPartOfSpeechAttribute _partOfSpeechAttribute;
    private string _text = "";
    private List<Morpheme>? _morphemes;
    private int _index;

    /// <param name="userDictionary">Not supported; only null is passed.</param>
    /// <param name="mode">mecab has one segmentation, used for every mode.</param>
    public JapaneseTokenizer(TextReader input, UserDictionary? userDictionary, bool discardPunctuation, JapaneseTokenizerMode mode)
        : base(input)
    {
        _discardPunctuation = discardPunctuation;
        _termAttribute = AddAttribute<ICharTermAttribute>();
        _offsetAttribute = AddAttribute<IOffsetAttribute>();
        _readingAttribute = AddAttribute<IReadingAttribute>();
        // Kuromoji also adds base form, inflection, position increment and position length
        // attributes, but this stub adds none of them.
        _partOfSpeechAttribute = AddAttribute<IPartOfSpeechAttribute>();
    }

    public override bool IncrementToken()
    {
        if (_morphemes is null)
        {
            // This stub reads and analyses the whole input at the first call, whereas Kuromoji
            // reads and segments it in pieces as tokens are taken.
            _text = m_input.ReadToEnd();
            _morphemes = MeCab.Analyse(_text);
            _index = 0;
        }

        while (_index < _morphemes.Count)
        {
            var morpheme = _morphemes[_index++];
            var length = morpheme.End - morpheme.Start;
            if (_discardPunctuation && IsPunctuation(_text.AsSpan(morpheme.Start, length))) continue;

            ClearAttributes();
            _termAttribute.CopyBuffer(_text.ToCharArray(morpheme.Start, length), 0, length);
            _offsetAttribute.SetOffset(CorrectOffset(morpheme.Start), CorrectOffset(morpheme.End));
            _readingAttribute.SetReading(morpheme.Reading, morpheme.Pronunciation);
            _partOfSpeechAttribute.SetPartOfSpeech(morpheme.PartOfSpeech);
            return true;
        }

        return false;
    }

    public override void End()
    {
        base.End();
        var finalOffset = CorrectOffset(_text.Length);
        _offsetAttribute.SetOffset(finalOffset, finalOffset);
    }

    public override void Reset()
    {
        base.Reset();
        _morphemes = null;
        _text = "";
    }

    private static bool IsPunctuation(ReadOnlySpan<char> span)
    {
        foreach (var c in span)
        {
            if (!char.IsPunctuation(c) && !char.IsSymbol(c) && !char.IsSeparator(c) && !char.IsControl(c) && !char.IsWhiteSpace(c)) return false;
        }

        return true;
    }
}
