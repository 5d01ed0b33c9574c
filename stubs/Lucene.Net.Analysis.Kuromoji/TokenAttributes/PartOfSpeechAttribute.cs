// Stands in for Lucene.Net.Analysis.Kuromoji: Lucene.Net.Analysis.Ja.TokenAttributes.IPartOfSpeechAttribute and its implementation.
using Lucene.Net.Util;

namespace Lucene.Net.Analysis.Ja.TokenAttributes;

public interface IPartOfSpeechAttribute : IAttribute
{
    /// <summary>IPADIC part of speech joined by '-', e.g. "名詞-固有名詞-地域-一般".</summary>
    string? GetPartOfSpeech();

    void SetPartOfSpeech(string? partOfSpeech);
}

public sealed class PartOfSpeechAttribute : Lucene.Net.Util.Attribute, IPartOfSpeechAttribute
{
    private string? _partOfSpeech;

    public string? GetPartOfSpeech() => _partOfSpeech;

    public void SetPartOfSpeech(string? partOfSpeech) => _partOfSpeech = partOfSpeech;

    public override void Clear() => _partOfSpeech = null;

    public override void CopyTo(IAttribute target) => ((IPartOfSpeechAttribute)target).SetPartOfSpeech(_partOfSpeech);
}
