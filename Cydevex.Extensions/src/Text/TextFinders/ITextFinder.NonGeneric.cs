/*
 * Searches a string segment: the prefix and suffix tests report through consumed how many
 * characters matched, and Find and FindLast return the matching subsegment; segments are passed by
 * read-only reference.
 */
using Microsoft.Extensions.Primitives;

namespace Cydevex.Extensions.Text.TextFinders;

/// <summary>
/// 文字列検索の責務インターフェイス
/// </summary>
public interface ITextFinder
{
    bool StartsWith(in StringSegment check, out int consumed);

    bool EndsWith(in StringSegment check, out int consumed);

    bool Find(in StringSegment check, out StringSegment found);

    bool FindLast(in StringSegment check, out StringSegment found);
}
