using Cydevex.Extensions.Text;
using Cydevex.JukeDoX4.Recording.Options;
using Cydevex.JukeDoX4.Recording.Options.Chapter;
using Cydevex.JukeDoX4.Recording.Options.File;
using Microsoft.Extensions.Primitives;

namespace Cydevex.JukeDoX4.Recording.Sources;

/// <summary>
///     音声ファイルを作成する時に必要となるプロパティを集約したもの
/// </summary>
internal sealed record TextRecordingItemSource(
    StringSegment StringSegment,
    RecordingItemFileProperty FileProperty,
    RecordingItemChapterProperty ChapterProperty,
    RecordingItemTextProperty TextProperty,
    bool FirstInChapter,
    int SplitGroup
)
{
    /// <summary>
    /// Blank pieces become null and are dropped. The first piece of a chapter clears the reading
    /// state.
    /// </summary>
    public RecordingItem? ToRecordingItem()
    {
        if (StringSegment.IsNullOrWhiteSpace())
        {
            return null;
        }

        return new RecordingItem(StringSegment, FirstInChapter);
    }
}
