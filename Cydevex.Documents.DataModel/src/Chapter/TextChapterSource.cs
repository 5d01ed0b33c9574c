/*
 * Holds a text chapter's content, which may be null, its level, its name and three flags that
 * default to false.
 */
namespace Cydevex.Documents.DataModel.Chapter;

public sealed record TextChapterSource(string? Content, int? Level, string Name, bool IsOnly = false, bool IsAll = false, bool ChapterNameIsInContent = false);
