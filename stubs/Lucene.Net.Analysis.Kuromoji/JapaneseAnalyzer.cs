// Stands in for Lucene.Net.Analysis.Kuromoji: Lucene.Net.Analysis.Ja.JapaneseAnalyzer (default stop tags only).
namespace Lucene.Net.Analysis.Ja;

public static class JapaneseAnalyzer
{
    // The part-of-speech tags of Kuromoji's stoptags.txt.
    private static readonly ISet<string> DefaultStopTags = new HashSet<string>
    {
        "接続詞",
        "助詞", "助詞-格助詞", "助詞-格助詞-一般", "助詞-格助詞-引用", "助詞-格助詞-連語",
        "助詞-接続助詞", "助詞-係助詞", "助詞-副助詞", "助詞-間投助詞", "助詞-並立助詞", "助詞-終助詞",
        "助詞-副助詞／並立助詞／終助詞", "助詞-連体化", "助詞-副詞化", "助詞-特殊",
        "助動詞",
        "記号", "記号-一般", "記号-読点", "記号-句点", "記号-空白", "記号-括弧開", "記号-括弧閉",
        "その他-間投", "フィラー", "非言語音",
    };

    public static ISet<string> GetDefaultStopTags() => DefaultStopTags;
}
