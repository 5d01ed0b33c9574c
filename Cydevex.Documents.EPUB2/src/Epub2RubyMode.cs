using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.Documents.EPUB2;

/// <summary>
/// Selects whether ruby text yields base text, reading, or both.
/// </summary>
public enum Epub2RubyMode
{
    [EnumDisplayName("親文字")]
    Word,
    [EnumDisplayName("ルビ")]
    Reading,
    [EnumDisplayName("両方")]
    Both
}
