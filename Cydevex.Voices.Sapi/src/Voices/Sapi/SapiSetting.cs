using System.ComponentModel.DataAnnotations;
using Cydevex.Voices.Setting;

namespace Cydevex.Voices.Sapi;

/// <summary>
/// Setting for SAPI.
/// </summary>
public sealed record SapiSetting
{
    /// <summary>
    /// Setting key.
    /// </summary>
    public const string PropertyName = nameof(SapiSetting);

    /// <summary>
    /// Set the speaker.
    /// </summary>
    public string Voice { get; init; } = "";
    
    /// <summary>
    /// Set the volume.
    /// </summary>
    [Range(0, 100)]
    public int Volume { get; init; } = 75;

    /// <summary>
    /// Set the speed.
    /// <remarks> 1 becomes 0.7 times faster by changing the SAPI value to +-1.</remarks>
    /// <see href="https://www.microsoft.com/en-us/download/details.aspx?id=10121" />
    /// </summary>
    [Range(0, 20)]
    public int Speed { get; init; } = 10;
    
    /// <summary>
    /// Change the speed.
    /// </summary>
    public float Fast {get; init;} = 1f;

    /// <summary>
    /// Turns SAPI's HighCutFilter on or off.
    /// </summary>
    public bool HighCutFilter { get; init; } = false;

    /// <summary>
    /// Apply shared voice option.
    /// </summary>
    /// <param name="voiceOption">Sound option.</param>
    /// <returns>Setting</returns>
    public SapiSetting Apply(VoiceOption voiceOption)
    {
        static int GetVolume(bool useSharedOption, float ratio, int currentValue)
        {
            if (!useSharedOption) return currentValue;

            var volume = ratio switch
            {
                > 1.0f => 1.0f,
                < 0.0f => 0.0f,
                _ => ratio,
            };
            // Math.Round rounds halves to even, so 0.125 becomes 12.
            var roundedVolume = Convert.ToInt32(Math.Round(volume * 100));
            return roundedVolume switch
            {
                < 0 => 0,
                > 100 => 100,
                _ => roundedVolume,
            };
        }

        static int GetSpeed(bool useSharedOption, float ratio, int currentValue)
        {
            if (!useSharedOption) return currentValue;

            // The shared speed is an offset around zero, and adding 1 turns it into a rate.
            float normalizedVolume = (ratio) + 1.0f;
            if (normalizedVolume <= 0.0f) return 0;
            // A ratio within 0.05 of zero keeps the default speed of 10.
            if(Math.Abs(normalizedVolume - 1.0) < 0.05) return 10;

            // Each SAPI speed step multiplies the rate by 1.115, so the step is log base 1.115 of
            // the rate. For example, ratio 0.5 gives rate 1.5, which is 3.7 steps, so the result
            // is 14.
            double rootVolume = Math.Log(normalizedVolume, 1.115);
            int roundedRoot = Convert.ToInt32(Math.Round(10 + rootVolume));   

            return roundedRoot switch
            {
                < 0 => 0,
                > 20 => 20,
                _ => roundedRoot,
            };
        }

        // Voice and HighCutFilter always keep their current values.
        return this with
        {
            Volume = GetVolume(voiceOption.UseVolume, voiceOption.Volume, Volume),
            Speed = GetSpeed(voiceOption.UseSpeed, voiceOption.Speed, Speed),
            Fast = voiceOption.UseFast ? voiceOption.Fast : Fast,
        };
    }
}
