namespace Cydevex.Documents.DAISY3;

/// <summary>
/// One chapter's text. ChapterLevel is null for text that comes before the first heading.
/// </summary>
public sealed record Daisy3Text(string? ChapterName, int? ChapterLevel, string Text);
