/*
 * Ruby output choices: base text, reading, or both, with Japanese display names.
 */
using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.Documents.EPUB3;

public enum Epub3RubyMode
{
    [EnumDisplayName("親文字")]
    Word,
    [EnumDisplayName("ルビ")]
    Reading,
    [EnumDisplayName("両方")]
    Both,
}
