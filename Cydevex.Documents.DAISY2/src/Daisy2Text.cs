/*
 * One chapter's joined text; name and level are null without a heading.
 */
namespace Cydevex.Documents.DAISY2;

public sealed record Daisy2Text(string? ChapterName, int? ChapterLevel, string Text);
