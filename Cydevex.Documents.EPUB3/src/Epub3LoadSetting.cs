/*
 * Holds load options for EPUB 3 content; only ruby handling is configurable.
 */
namespace Cydevex.Documents.EPUB3;

public sealed record Epub3LoadSetting
{
    public Epub3RubyMode Ruby { get; init; }
}
