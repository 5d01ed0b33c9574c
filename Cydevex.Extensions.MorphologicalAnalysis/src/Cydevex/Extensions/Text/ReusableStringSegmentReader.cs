using Microsoft.Extensions.Primitives;

namespace Cydevex.Extensions.Text;

/// <summary>
/// A TextReader over a StringSegment that can be pointed at another segment, so one instance
/// serves many tokenizer runs. Positions are relative to the start of the segment.
/// </summary>
public sealed class ReusableStringSegmentReader : TextReader
{
    private StringSegment _segment = StringSegment.Empty;
    private int _position;

    /// <summary>
    /// Starts reading the given segment from its beginning.
    /// </summary>
    public void SetStringSegment(StringSegment segment)
    {
        _segment = segment;
        _position = 0;
    }

    public override int Peek()
    {
        return _position < _segment.Length ? _segment[_position] : -1;
    }

    public override int Read()
    {
        return _position < _segment.Length ? _segment[_position++] : -1;
    }

    public override int Read(char[] buffer, int index, int count)
    {
        return Read(buffer.AsSpan(index, count));
    }

    public override int Read(Span<char> buffer)
    {
        var length = Math.Min(buffer.Length, _segment.Length - _position);
        _segment.AsSpan(_position, length).CopyTo(buffer);
        _position += length;
        return length;
    }

    public override string ReadToEnd()
    {
        var rest = _segment.Subsegment(_position).ToString();
        _position = _segment.Length;
        return rest;
    }
}
