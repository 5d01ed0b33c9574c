/*
 * Converts integer setting values into a delimiter enum value, a V4 check and a V4 native kind.
 */
namespace Cydevex.Voices.HitVoice.Settings;

public static class HitVoiceDelimitersHelper
{
    /// <summary>
    /// Indexes 0 through 7 map in order; any other index, negative included, throws
    /// ArgumentException.
    /// </summary>
    public static HitVoiceDelimiters IndexToHitVoiceDelimiters(int index)
        => index switch
        {
            0 => HitVoiceDelimiters.句点,
            1 => HitVoiceDelimiters.読点,
            2 => HitVoiceDelimiters.感嘆符,
            3 => HitVoiceDelimiters.疑問符,
            4 => HitVoiceDelimiters.カンマ,
            5 => HitVoiceDelimiters.ピリオド,
            6 => HitVoiceDelimiters.改行,
            7 => HitVoiceDelimiters.連続改行,
            _ => throw new System.ArgumentException(),
        };
}

public static class HitVoiceKind
{
    /// <summary>
    /// Any kind of 1000 or more counts as V4: 1500 gives true, 999 false.
    /// </summary>
    public static bool IsV4Kind(int kind)
        => kind switch
        {
            1000 => true,
            2000 => true,
            >= 1000
                => true,
            _ => false,
        };

    /// <summary>
    /// Only 2000 yields 1; every other kind yields 0.
    /// </summary>
    public static int ToV4NativeKind(int kind)
        => kind switch
        {
            1000 => 0,
            2000 => 1,
            >= 1000
                => 0,
            _ => 0,
        };
}
