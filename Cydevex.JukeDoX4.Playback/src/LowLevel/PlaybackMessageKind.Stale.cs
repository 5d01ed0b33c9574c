/*
 * Names the kinds of playback message, from jumps and directional moves to stopping.
 */
namespace Cydevex.JukeDoX4.Playback.LowLevel;

public enum PlaybackMessageKind
{
    None,
    Goto,
    Next,
    Previous,
    NextChapter,
    PreviousChapter,
    NextDocument,
    PreviousDocument,
    Left,
    Down,
    Up,
    Right,
    Stop
}
