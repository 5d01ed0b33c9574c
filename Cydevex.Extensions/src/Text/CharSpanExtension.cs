/*
 * Tests whether text is mostly single-byte in UTF-8, and exposes the code page 932 encoding.
 */
using System.Text;

namespace Cydevex.Extensions.Text;

public static class CharSpanExtension
{
    public static bool IsAsciiText(ReadOnlySpan<char> span)
    {
        // An empty span gives 0/0, which is NaN, so the result is false.
        return Convert.ToSingle(Encoding.UTF8.GetByteCount(span)) / span.Length < 1.5;
    }
    
    
    public static Encoding ShiftJis { get; } = Encoding.GetEncoding(932);
}
