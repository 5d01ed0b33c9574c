using System.Text.Json.Serialization;
using Cydevex.JukeDoX.FileList;
using Cydevex.JukeDoX4.Playback.LowLevel.Chapter;

namespace Cydevex.JukeDoX4.Playback.LowLevel.File;

/// <summary>
/// Positional record, so results compare by value across all five members; use a with-expression to
/// change one.
/// </summary>
public sealed record FilePlayResult(
    NextPlayback NextPlayback,
    PlaybackResultErrorCode ErrorCode,
    FileListItem FileListItem,
    ChapterPlayResult ChapterResult,
    
    /// <summary>
    /// This bool is only relevant for back-buttons
    /// When navigating to the previous chapter it must know which chapter to play when it has ALSO navigated to the previous file.
    /// </summary>
    bool PreviousChapter);
