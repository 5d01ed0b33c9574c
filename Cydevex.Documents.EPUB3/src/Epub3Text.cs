/*
 * Immutable record pairing a chapter name and optional level with its text.
 */
namespace Cydevex.Documents.EPUB3;

public sealed record Epub3Text(string ChapterName, int? ChapterLevel, string Text);
