// Stands in for Lucene.Net.Analysis.Kuromoji: Lucene.Net.Analysis.Ja.JapaneseTokenizerMode.
namespace Lucene.Net.Analysis.Ja;

/// <summary>
/// Segmentation mode. mecab has one segmentation, so every mode gives the NORMAL result.
/// </summary>
public enum JapaneseTokenizerMode
{
    NORMAL,
    SEARCH,
    EXTENDED,
}
