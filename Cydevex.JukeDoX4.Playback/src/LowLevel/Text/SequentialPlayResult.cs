/*
 * Reports the outcome of sequential text playback, optionally with the last text offset reached.
 */
namespace Cydevex.JukeDoX4.Playback.LowLevel.Text;

public sealed record SequentialPlayResult(
    PlaybackMessageKind Message,
    NextPlayback NextPlayback,
    PlaybackResultErrorCode ErrorCode,
    int? LastTextOffset = null);
