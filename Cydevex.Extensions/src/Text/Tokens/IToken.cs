/*
 * Base token contract: every token exposes the string segment it covers.
 */
using Microsoft.Extensions.Primitives;

namespace Cydevex.Extensions.Text.Tokens;

/// <summary>
/// Tokenの基本インターフェイス
/// </summary>
public interface IToken
{
    StringSegment StringSegment { get; }
}
