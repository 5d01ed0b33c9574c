/*
 * Attempts a move, either unguided or toward a given reading unit.
 */
using Cydevex.Voices.Playback;

namespace Cydevex.JukeDoX4.Playback.LowLevel;
public interface IPositionMover
{
    void TryMove();
    void TryMoveTo(IReadingUnit readingUnit);
}
