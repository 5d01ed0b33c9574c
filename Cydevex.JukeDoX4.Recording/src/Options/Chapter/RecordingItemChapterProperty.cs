/*
 * An immutable record that pairs a TextChapter with an index and a list of context chapters. The
 * name, level and content accessors read the chapter's reactive Value each time they are called,
 * so they always show the chapter's current state.
 */
using Microsoft.Extensions.Primitives;
using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Chapter;
using System.Collections.Generic;

namespace Cydevex.JukeDoX4.Recording.Options.Chapter;

public sealed record RecordingItemChapterProperty(
	TextChapter TextChapter,
	int ChapterIndex,
	IReadOnlyList<TextChapter> ContextChapters)
{
	public string ChapterName => TextChapter.ChapterName.Value;

	public int? ChapterLevel => TextChapter.ChapterLevel.Value;

	public StringSegment ChapterContent => TextChapter.ChapterContent.Value;
}
