/*
 * Clamps speed and volume integers into fixed ranges before they are used.
 */
using Cydevex.Voices.Sapi.Synthesize;
using Cydevex.Voices.Synthesize;

namespace Cydevex.Voices.Sapi.Setting;

internal static class SapiValueFixer
{
    public static int FixSpeed(int speed)
    {
        // Speed is shifted down by ten and then clamped to -10..10, so 15 becomes 5, 0 becomes -10
        // and 25 becomes 10.
        speed = speed - 10;

        if (speed < -10) speed = -10;
        if (speed > 10) speed = 10;

        return speed;
    }

    public static int FixVolume(int volume)
    {
        if (volume < 0) volume = 0;
        if (volume > 100) volume = 100;

        return volume;
    }
}
