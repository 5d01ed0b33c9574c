/*
 * Checks the Kuromoji wrapper on fixed Japanese text. Tokenizing must give token text, katakana
 * readings and IPADIC part-of-speech strings, and reading conversion can be limited by school
 * grade. AddKuromoji must register each tokenizer interface once, and tokens must group into
 * phrases.
 */
using Cydevex.Extensions.MorphologicalAnalysis;
using Cydevex.Extensions.MorphologicalAnalysis.Option;
using Cydevex.Extensions.MorphologicalAnalysis.Tokenize;
using Cydevex.Extensions.Text.Kanjis;
using Cydevex.Extensions.Text.Tokenizers;
using Microsoft.Extensions.DependencyInjection;

namespace JukeDoX4.Tests.Foundation;

public class MorphologicalAnalysisTests
{
    [Fact]
    public void Kuromoji_tokenizes_with_katakana_readings_and_ipadic_parts_of_speech()
    {
        var tokens = Kuromoji.Tokenize("今日は 東京へ行きました。").ToArray();

        Assert.Equal(["今日", "は", " ", "東京", "へ", "行き", "まし", "た", "。"], tokens.Select(x => x.StringSegment.Value));
        // The space token has a null reading, while the full stop keeps itself as its reading.
        Assert.Equal(["キョウ", "ハ", null, "トウキョウ", "ヘ", "イキ", "マシ", "タ", "。"], tokens.Select(x => x.Reading));
        Assert.Equal("名詞-固有名詞-地域-一般", tokens[3].PartOfSpeech);
        Assert.Equal("記号-空白", tokens[2].PartOfSpeech);
        Assert.True(tokens[^1].IsEndOfLine);
        Assert.True(tokens[1].IsStop);
    }

    [Fact]
    public void To_reading_converts_every_kanji_word_or_only_those_above_a_school_grade()
    {
        var option = new ToReadingOption();

        Assert.Equal("がっこうでかんじをよむ", Kuromoji.ToReading("学校で漢字を読む", option));
        // With the second-grade limit, only 漢字 becomes hiragana; 学校 and 読 stay as kanji.
        Assert.Equal("学校でかんじを読む", Kuromoji.ToReading("学校で漢字を読む", KyoikuKanji.SecondGrade, option));
    }

    [Fact]
    public void Add_kuromoji_registers_each_tokenizer_interface_once_and_starts_the_yomigana_converter()
    {
        using var provider = new ServiceCollection().AddKuromoji().BuildServiceProvider();

        // Each interface resolves to exactly one service, so the tokenizer is not registered twice
        // under both.
        Assert.Single(provider.GetServices<ITokenizer<IMorphologicalAnalysisToken>>());
        Assert.IsType<Cydevex.Extensions.MorphologicalAnalysis.KuromojiTokenizer>(Assert.Single(provider.GetServices<ITokenizer>()));
        // The static converter works right after AddKuromoji, and Katakana mode gives カンジ, not
        // かんじ.
        Assert.Equal("カンジを読む", YomiganaConverter.ToReading("漢字を読む",
            new YomiganaConversionOptions { ReaderKanjiLevel = ReaderKanjiLevel.KyoikuKanjiSecondGrade, Mode = YomiganaMode.Katakana }));
    }

    [Fact]
    public void Grouping_by_phrase_splits_after_auxiliaries_particles_and_between_independent_words()
    {
        var tokens = Kuromoji.Tokenize("書いた本をとても早く読む");

        // The grouping rules combine as bit flags.
        var groups = tokens.Grouping(TokenGroupingMethod.Bunsetu | TokenGroupingMethod.Shuushi | TokenGroupingMethod.Nonindependent | TokenGroupingMethod.Combining);

        Assert.Equal(["書いた", "本を", "とても", "早く", "読む"], groups.Select(x => x.StringSegment.Value));
    }
}
