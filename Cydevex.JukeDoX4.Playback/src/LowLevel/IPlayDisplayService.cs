/*
 * Lets playback highlight one reading unit, or clear the highlight.
 */
using Cydevex.Voices.Playback;

namespace Cydevex.JukeDoX4.Playback.LowLevel;

public interface IPlayDisplayService
{
    void SetHighlight(IReadingUnit readingUnit);
    void ResetHighlight();
}
