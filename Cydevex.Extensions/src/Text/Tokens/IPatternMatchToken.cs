/*
 * Token that reports whether its segment matched a pattern.
 */
namespace Cydevex.Extensions.Text.Tokens;

public interface IPatternMatchToken : IToken
{
    bool Matched { get; }
}
