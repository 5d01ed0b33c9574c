/*
 * Wraps a FileListPlayResult and reads its nested results through null-conditional chains. A
 * missing file, chapter, text or table result therefore yields null, or kind 0 (None) for Message,
 * instead of throwing. GetLastPlayPoint packs the item, chapter and last text or table position
 * into a PlayPoint.
 */
using Cydevex.Extensions.Collections.Bidimensional;
using Cydevex.JukeDoX;
using Cydevex.JukeDoX.FileList;
using Cydevex.JukeDoX4.Playback.LowLevel.FileList;

namespace Cydevex.JukeDoX4.Playback.LowLevel;

public sealed record PlaybackResult(FileListPlayResult FileListResult)
{
    public bool Finish => NextPlayback == NextPlayback.Finish;
    
    /// <summary>
    /// True only when the run finished, the message is Stop and there is no error. For example, a
    /// finish with AudioDataCacheLost gives false.
    /// </summary>
    public bool SaveOnFinish => Finish && Message == PlaybackMessageKind.Stop && ErrorCode == PlaybackResultErrorCode.NoError;
    
    /// <remarks>
    /// 再生が終了した場合とその他の再生の理由の場合がある。
    /// </remarks>
    public PlaybackMessageKind Message => 
        FileListResult.FileResult?.ChapterResult?.TextResult?.Message ??
        FileListResult.FileResult?.ChapterResult?.TableResult?.Message ?? 0;
    
    public NextPlayback NextPlayback => FileListResult.NextPlayback;
    public PlaybackResultErrorCode ErrorCode => FileListResult.ErrorCode;
    public FileListItem? FileListItem => FileListResult?.FileResult?.FileListItem;
    public Cydevex.Documents.DataModel.Chapter.IChapterLike? Chapter => FileListResult?.FileResult?.ChapterResult?.Chapter;

    // Text の場合には、Indexになる
    public Index? TextPosition => 
        FileListResult?.FileResult?.ChapterResult?.TextResult?.LastTextOffset is { } loc
            ? loc
            : null;
    public Position2D? TablePosition => FileListResult?.FileResult?.ChapterResult?.TableResult?.LastPlayCell; // bool Table なので Cell ?になる

    public PlayPoint GetLastPlayPoint()
    {
        return new PlayPoint(FileListItem, Chapter, TextPosition, TablePosition);
    }
}
