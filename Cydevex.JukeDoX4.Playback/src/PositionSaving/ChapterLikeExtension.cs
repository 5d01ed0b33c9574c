/*
 * Builds a ChapterHint from a chapter: its type, its document's origin, its name's value and its
 * position in that document's chapter list, with a null chapter giving null.
 */
using System.Diagnostics.CodeAnalysis;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Extensions.Collections;

namespace Cydevex.JukeDoX4.Playback.PositionSaving;

public static class ChapterLikeExtension {
    [return: NotNullIfNotNull(nameof(chapter))]
    public static ChapterHint? ToHint(this IChapterLike chapter) {
        return chapter is null ? null
            : new(chapter.Type, chapter.Document.DocumentOrigin, chapter.Name.Value,
                chapter.Document.Chapters.IndexOf(chapter));
    }
}
