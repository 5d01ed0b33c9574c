/*
 * Tag token that also reports which kind of metadata it carries.
 */
using Cydevex.Extensions.Text.Tokens;

namespace Cydevex.Extensions.Text.Tags;

public interface IMetaDataTagToken : ITagToken
{
    MeteDataKind Kind { get; }
}
