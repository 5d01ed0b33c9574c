/*
 * Splits a string segment into tokens; the generic variant is covariant and redeclares Tokenize
 * with new so that it returns the specific token type.
 */
using Cydevex.Extensions.Text.Tokens;
using Microsoft.Extensions.Primitives;

namespace Cydevex.Extensions.Text.Tokenizers;

public interface ITokenizer
{
    IEnumerable<IToken> Tokenize(in StringSegment stringSegment);
}

public interface ITokenizer<out TToken> : ITokenizer
    where TToken : IToken
{
    new IEnumerable<TToken> Tokenize(in StringSegment stringSegment);
}
