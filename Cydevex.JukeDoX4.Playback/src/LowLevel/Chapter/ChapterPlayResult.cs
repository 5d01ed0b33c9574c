/*
 * Bundles the outcome of playing one chapter: what playback should do next, an error code, the
 * chapter itself, and optional text and table sub-results. All five are set once, by the
 * constructor or init accessors. Being a record, two results compare equal only when all five
 * values are equal.
 */
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.JukeDoX4.Playback.LowLevel.Table;
using Cydevex.JukeDoX4.Playback.LowLevel.Text;
using System.Diagnostics.CodeAnalysis;

namespace Cydevex.JukeDoX4.Playback.LowLevel.Chapter;

[SuppressMessage("ReSharper", "ConvertToPrimaryConstructor", Justification = "<Outstanding>")]
public sealed record ChapterPlayResult
{
    /// <summary>
    /// TextResult and TableResult default to null, so callers can leave out whichever part the
    /// chapter did not produce.
    /// </summary>
    public ChapterPlayResult(
        NextPlayback NextPlayback,
        PlaybackResultErrorCode ErrorCode,
        IChapterLike Chapter, 
        SequentialPlayResult TextResult = null,
        TablePlayResult TableResult = null)
    {
        this.NextPlayback = NextPlayback;
        this.ErrorCode = ErrorCode;
        this.Chapter = Chapter;
        this.TextResult = TextResult;
        this.TableResult = TableResult;
    }

    public NextPlayback NextPlayback { get; init; }

    public PlaybackResultErrorCode ErrorCode { get; init; }

    public IChapterLike Chapter { get; init; }

    public SequentialPlayResult TextResult { get; init; }

    public TablePlayResult TableResult { get; init; }

    /// <summary>
    /// Outputs follow the constructor's parameter order, so positional deconstruction lines up with
    /// construction.
    /// </summary>
    public void Deconstruct(
        out NextPlayback NextPlayback,
        out PlaybackResultErrorCode ErrorCode,
        out IChapterLike Chapter,
        out SequentialPlayResult TextResult,
        out TablePlayResult TableResult)
    {
        NextPlayback = this.NextPlayback;
        ErrorCode = this.ErrorCode;
        Chapter = this.Chapter;
        TextResult = this.TextResult;
        TableResult = this.TableResult;
    }
}
