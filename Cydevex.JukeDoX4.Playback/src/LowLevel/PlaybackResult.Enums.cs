/*
 * Holds two enums for playback results: where in a book playback starts, and the error code a
 * result carries. NoError is value zero, so a default code means no error.
 */
using Cydevex.Voices.Playback;

namespace Cydevex.JukeDoX4.Playback.LowLevel;

public enum PlayDirection
{
    /// <summary>
    /// 本の最初から
    /// </summary>
    FromFirstOfFirstChapter,

    FromFirstOfLastChapter,

    /// <summary>
    /// 最後から
    /// </summary>
    FromLastOfLastChapter,
}

public enum PlaybackResultErrorCode
{
    NoError,
    Canceled,
    Exception,
    MoveFailed,
    DocumentNotLoaded,
    StateNotStarted,
    ReadingEmpty,
    PlaybackImplementNotFound
}
