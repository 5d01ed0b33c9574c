using Cydevex.JukeDoX4.Playback.LowLevel.File;

namespace Cydevex.JukeDoX4.Playback.LowLevel.FileList;

/// <summary>
/// 再生結果
/// </summary>
/// <param name="NextPlayback">次の再生が必要かどうか</param>
/// <param name="ErrorCode">エラーコード</param>
/// <param name="FileResult">再生結果</param>
public sealed record FileListPlayResult(
    NextPlayback NextPlayback, PlaybackResultErrorCode ErrorCode, FilePlayResult FileResult);
