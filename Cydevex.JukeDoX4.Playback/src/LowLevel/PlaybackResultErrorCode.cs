/*
 * Error codes a PlaybackResult reports. NoError is value zero, so an unset code means no error.
 */
namespace Cydevex.JukeDoX4.Playback.LowLevel;

public enum PlaybackResultErrorCode
{
    NoError,
    AudioDataCacheLost,
    SpeakerInvalidated
}
