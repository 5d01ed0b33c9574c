/*
 * Locates runs of two or more consecutive line-break characters at the start, at the end, first or
 * last within a StringSegment, where any mix of '\r' and '\n' counts toward a run. A run that is
 * exactly "\r\n" is one ordinary line break and is never reported, so "\n\n" or "\r\n\r\n" qualify
 * but "\r\n" or a lone '\n' do not. StartsWith and EndsWith report how many characters the leading
 * or trailing run covers. Find and FindLast return a segment over the input's buffer, with the
 * run's position shifted by the input's own offset. The class keeps no state, so one instance can
 * serve any number of calls.
 */
namespace Cydevex.Extensions.Text.TextFinders;

public sealed class ContinuedNewLineFinder : ITextFinder
{
    /// <summary>
    /// Only the run beginning at index 0 is considered; lasIndex ends as the index of its last
    /// line-break character, or stays -1 when the first character is not one. For "\n\r\nx"
    /// lasIndex is 2, the run is three characters, and consumed is 3.
    /// </summary>
    public bool StartsWith(scoped in Microsoft.Extensions.Primitives.StringSegment check, out int consumed)
    {
        var span = check.AsSpan();
        var lasIndex = -1;
        
        // 改行ではない文字を検出したら走査を終え,連続した改行コードを消費する.
        for (var i = 0; i < span.Length; i++)
        {
            var c = span[i];
            if (c is '\n' or '\r')
            {
                lasIndex = i;
                continue;
            }

            break;
        }
        
        // A lasIndex of at least 1 means the run holds two or more characters; a single leading
        // '\r' or '\n' falls through to the false result.
        if (lasIndex >= 1)
        {
            // 連続した改行は取り除く.
            var result = span[..(lasIndex + 1)];
            // A run of exactly "\r\n" is one ordinary break, so "\r\nx" gives false with consumed
            // 0, while "\n\r" or "\r\r" still count as a run.
            if (result.SequenceEqual("\r\n"))
            {
                consumed = 0;
                return false;
            }
        
            consumed = result.Length;
            return true;
        }
        
        consumed = 0;
        return false;
    }
    
    /// <summary>
    /// Mirrors StartsWith from the end: scanning backward, lasIndex ends as the index where the
    /// trailing run begins, or stays -1 when the last character is not a line break, which also
    /// covers an empty segment.
    /// </summary>
    public bool EndsWith(scoped in Microsoft.Extensions.Primitives.StringSegment check, out int consumed)
    {
        var span = check.AsSpan();
        var lasIndex = -1;
        
        // 改行ではない文字を検出したら走査を終え,連続した改行コードを消費する.
        for (var i = span.Length - 1; i >= 0; i--)
        {
            var c = span[i];
            if (c is '\n' or '\r')
            {
                lasIndex = i;
                continue;
            }

            break;
        }
        
        if (lasIndex == -1)
        {
            consumed = 0;
            return false;
        }
        
        // The run length is counted from lasIndex to the end; for "ab\r\n\n" lasIndex is 2 and
        // length is 3, so consumed is 3.
        var length = span.Length - lasIndex;
        if (length >= 2)
        {
            // 連続した改行は取り除く.
            var result = span.Slice(lasIndex, length);
            if (result.SequenceEqual("\r\n"))
            {
                consumed = 0;
                return false;
            }
        
            consumed = result.Length;
            return true;
        }
        
        consumed = 0;
        return false;
    }

    /// <summary>
    /// Walks forward tracking where the current run began; each run is judged when a non-line-break
    /// character ends it, and the first run that is at least two characters and not exactly "\r\n"
    /// is returned. For "a\r\nb\n\nc" the run at 1 is "\r\n" and is skipped, and the run at 4
    /// yields a segment of length 2 at check.Offset + 4.
    /// </summary>
    public bool Find(scoped in Microsoft.Extensions.Primitives.StringSegment check, out Microsoft.Extensions.Primitives.StringSegment found)
    {
        // 改行は2文字以上検出できない.
        if (check.Length < 2)
        {
            found = default;
            return false;
        }

        var span = check.AsSpan();
        var start = -1;
        
        // 最初の2文字以上の連続検出箇所を見つける.
        for (var i = 0; i < span.Length; i++)
        {
            var c = span[i];

            // 改行コードを見つけたら改行コードとしてマークしておく.
            if (c is '\n' or '\r')
            {
                // 今までに見つけていないなら先頭位置として記録する.
                if (start == -1)
                {
                    start = i;
                }
            }
            else
            {
                // 先頭位置が見つかっているなら.
                if (start != -1)
                {
                    // The run is measured here when a non-newline character follows it. A run that
                    // reaches the end of the segment is checked after the loop.
                    var result = span.Slice(start, i - start);

                    // 最初の見つけてた連続置は, \r\n単独でないなら見つけた箇所を返して終了する.
                    if (result.Length >= 2 && !result.SequenceEqual("\r\n"))
                    {
                        // start is relative to the span, so check.Offset is added to place the
                        // result in the shared buffer.
                        found = new Microsoft.Extensions.Primitives.StringSegment(
                            check.Buffer,
                            check.Offset + start,
                            result.Length);
                        return true;
                    }
                }
                
                // 先頭位置は初期化しておく検出対象から開始位置をずらす.
                start = -1;
            }
        }
        
        // span[start..] takes the open run through the final character of the segment.
        if (start != -1)
        {
            var result = span[start..];
            if (result.Length >= 2 && !result.SequenceEqual("\r\n"))
            {
                found = new Microsoft.Extensions.Primitives.StringSegment(
                    check.Buffer,
                    check.Offset + start,
                    result.Length);
                return true;
            }
        }
        
        found = default;
        return false;
    }
    
    /// <summary>
    /// Walks backward, so start holds the index of a run's last character and the run is measured
    /// once the character before it is not a line break; the run spans i + 1 through start. For
    /// "a\n\nb\r\n" the trailing "\r\n" is skipped and "\n\n" is returned at check.Offset + 1 with
    /// length 2.
    /// </summary>
    public bool FindLast(scoped in Microsoft.Extensions.Primitives.StringSegment check, out Microsoft.Extensions.Primitives.StringSegment found)
    {
        // 改行は2文字以上検出できない.
        if (check.Length < 2)
        {
            found = default;
            return false;
        }

        var span = check.AsSpan();
        var start = -1;
        
        // 最後の2文字以上の連続検出箇所を見つける.
        for (var i = span.Length - 1; i >= 0; i--)
        {
            var c = span[i];

            // 改行コードを見つけたら改行コードとしてマークしておく.
            if (c is '\n' or '\r')
            {
                // 今までに見つけていないなら先頭位置として記録する.
                if (start == -1)
                {
                    start = i;
                }
            }
            else
            {
                // 先頭位置が見つかっているなら.
                if (start != -1)
                {
                    var result = span.Slice(i + 1, start - i);

                    // 最初の見つけてた連続置は, \r\n単独でないなら見つけた箇所を返して終了する.
                    if (result.Length >= 2 && !result.SequenceEqual("\r\n"))
                    {
                        found = new Microsoft.Extensions.Primitives.StringSegment(
                            check.Buffer,
                            check.Offset + i + 1,
                            result.Length);
                        return true;
                    }
                }
                
                // 先頭位置は初期化しておく検出対象から開始位置をずらす.
                start = -1;
            }
        }
        
        if (start != -1)
        {
            // A run still open here reaches index 0, so it covers indices 0 through start and the
            // segment begins at check.Offset itself.
            var result = span[..(start + 1)];
            if (result.Length >= 2 && !result.SequenceEqual("\r\n"))
            {
                found = new Microsoft.Extensions.Primitives.StringSegment(
                    check.Buffer,
                    check.Offset,
                    result.Length);
                return true;
            }
        }
        
        found = default;
        return false;
    }

    /// <summary>
    /// Explicit ITextFinder members forward to the public methods, so both call paths give the same
    /// results.
    /// </summary>
    bool ITextFinder.StartsWith(scoped in Microsoft.Extensions.Primitives.StringSegment check, out int consumed)
        => StartsWith(check, out consumed);

    bool ITextFinder.EndsWith(scoped in Microsoft.Extensions.Primitives.StringSegment check, out int consumed)
        => EndsWith(check, out consumed);

    bool ITextFinder.Find(scoped in Microsoft.Extensions.Primitives.StringSegment check, out Microsoft.Extensions.Primitives.StringSegment found)
        => Find(check, out found);

    bool ITextFinder.FindLast(scoped in Microsoft.Extensions.Primitives.StringSegment check, out Microsoft.Extensions.Primitives.StringSegment found)
        => FindLast(check, out found);
}
