// Stands in for Lucene.Net.Analysis.Kuromoji: Lucene.Net.Analysis.Ja.TokenAttributes.IReadingAttribute and its implementation.
using Lucene.Net.Util;

namespace Lucene.Net.Analysis.Ja.TokenAttributes;

public interface IReadingAttribute : IAttribute
{
    /// <summary>Katakana reading of the token, or null when the dictionary has none.</summary>
    string? GetReading();

    /// <summary>Katakana pronunciation of the token, or null when the dictionary has none.</summary>
    string? GetPronunciation();

    void SetReading(string? reading, string? pronunciation);
}

public sealed class ReadingAttribute : Lucene.Net.Util.Attribute, IReadingAttribute
{
    private string? _reading;
    private string? _pronunciation;

    public string? GetReading() => _reading;

    public string? GetPronunciation() => _pronunciation;

    public void SetReading(string? reading, string? pronunciation)
    {
        _reading = reading;
        _pronunciation = pronunciation;
    }

    public override void Clear() => SetReading(null, null);

    public override void CopyTo(IAttribute target) => ((IReadingAttribute)target).SetReading(_reading, _pronunciation);
}
