/*
 * Token that also exposes the tag it belongs to.
 */
using Cydevex.Extensions.Text.Tokens;

namespace Cydevex.Extensions.Text.Tags;

public interface ITagToken : IToken
{
    ITag Tag { get; }
}
