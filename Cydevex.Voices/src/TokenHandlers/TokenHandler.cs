/*
 * Priority values for token handlers, written in binary to show their bit layout. Highest is
 * int.MaxValue, Lowest is 0 and Ignore is -1.
 */
namespace Cydevex.Voices.TokenHandlers;

public static class TokenHandler
{
    public const int PriorityHighest = int.MaxValue;
    public const int PriorityJust = 0b0111_0000_0000_0000_0000_0000_0000_0000;
    public const int PriorityAbnormalPreferred = 0b0110_0000_1000_0000_0000_0000_0000_0000;
    /// <summary>
    /// These four share the top bits 0100 0000, and the next four bits (6, 5, 4 and 1) set their
    /// order among themselves.
    /// </summary>
    public const int PriorityUserSettingLanguageVoiceMatched = 0b0100_0000_0110_0000_0000_0000_0000_0000;
    public const int PriorityUserSettingLanguageVoicePartialMatched = 0b0100_0000_0101_0000_0000_0000_0000_0000;
    public const int PriorityUserSettingLanguageEngineMatched = 0b0100_0000_0100_0000_0000_0000_0000_0000;
    public const int PriorityUserSettingNoLanguageEngineMatched = 0b0100_0000_0001_0000_0000_0000_0000_0000;
    /// <summary>
    /// Only the extra 0001 in the second nibble makes this value larger than PriorityPreferred.
    /// </summary>
    public const int PriorityJapanesePreferred = 0b0000_0000_1001_0000_0000_0000_0000_0000;
    public const int PriorityPreferred = 0b0000_0000_1000_0000_0000_0000_0000_0000;
    /// <summary>
    /// Same value as PriorityPreferred, so the two compare equal.
    /// </summary>
    public const int PriorityHigh = 0b0000_0000_1000_0000_0000_0000_0000_0000;
    public const int PriorityNormal = 0b0000_0000_0110_0000_0000_0000_0000_0000;
    public const int PriorityLow = 0b0000_0000_0100_0000_0000_0000_0000_0000;
    public const int PriorityLowest = 0;
    public const int PriorityIgnore = -1;
}
