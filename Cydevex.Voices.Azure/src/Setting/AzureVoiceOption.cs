/*
 * Holds one Azure voice's synthesis settings and merges the shared VoiceOption into them. Apply
 * returns a copy in which volume, rate and speed factor are replaced only where the shared
 * option's matching Use flag is set. VoiceName and HighCutFilter always stay as they are.
 */
using System.Text.Json.Serialization;
using Cydevex.SourceGenerators.Options;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Cydevex.Voices.Setting;

namespace Cydevex.Voices.Azure.Setting;

/// <summary>
/// Azure TTS 音声設定
/// </summary>
public sealed record AzureVoiceOption
{
    public const string PropertyName = nameof(AzureVoiceOption);

    public string VoiceName { get; init; } = "";

    public SsmlRate Rate { get; init; }

    /// <summary>
    /// Same 0–100 scale that GetVolume produces from the shared ratio.
    /// </summary>
    [Range(0, 100)] public int Volume { get; init; } = 75;

    [Range(0.1f, 3)]
    [DefaultValue(1f)]
    public float Fast { get; init; } = 1f;

    [DefaultValue(false)]
    public bool HighCutFilter { get; init; } = false;

    public AzureVoiceOption Apply(VoiceOption voiceOption)
    {
        int GetVolume(bool useSharedOption, float ratio, int currentValue)
        {
            if (!useSharedOption)
                return currentValue;
            // Clamps the ratio to 0..1 and scales it to a percentage. Math.Round rounds halves to
            // even, so 0.625 gives 62 and 0.634 gives 63; 1.4 clamps to 100.
            ratio = ratio > 1 ? 1 : ratio < 0 ? 0 : ratio;
            return Convert.ToInt32(Math.Round(ratio * 100d));
        }

        SsmlRate GetSpeed(bool useSharedOption, float ratio, SsmlRate currentValue)
        {
            if (!useSharedOption)
                return currentValue;

            // Maps the signed ratio to a rate band: above 0.45 is XFast, above 0.2 is Fast, below
            // -0.45 is XSlow, below -0.2 is Slow, and anything else is Medium. For example, 0.3
            // gives Fast, -0.5 gives XSlow and 0.1 gives Medium. NaN fails every comparison and
            // also ends as Medium.
            var value = ratio;
            while (true)
            {
                if (Math.Abs(value) < 0.05f)
                {
                    return SsmlRate.Medium;
                }

                if (value > 0.45f)
                {
                    return SsmlRate.XFast;
                }

                if (value > 0.2f)
                {
                    return SsmlRate.Fast;
                }

                if (value < -0.45f)
                {
                    return SsmlRate.XSlow;
                }

                if (value < -0.2f)
                {
                    return SsmlRate.Slow;
                }

                return SsmlRate.Medium;
            }
        }

        return this with
        {
            Volume = GetVolume(voiceOption.UseVolume, voiceOption.Volume, Volume),
            Rate = GetSpeed(voiceOption.UseSpeed, voiceOption.Speed, Rate),
            Fast = voiceOption.UseFast ? voiceOption.Fast : Fast,
        };
    }
}
