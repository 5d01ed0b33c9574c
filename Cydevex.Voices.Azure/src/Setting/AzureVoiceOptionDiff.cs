/*
 * Describes a partial change to an AzureVoiceOption, where a null property means "keep the current
 * value". Because this is a record, two diffs with equal values compare equal. SsmlBuilder relies
 * on that to group chunks.
 */
using Cydevex.SourceGenerators.Options;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Cydevex.Voices.Azure.Setting;

/// <summary>
/// Azure TTS 音声設定差分
/// </summary>
public sealed record AzureVoiceOptionDiff
{
    public string? VoiceName { get; init; }

    public SsmlRate? Rate { get; init; }

    [Range(0, 100)] public int? Volume { get; init; }

    [Range(0.1f, 3)]
    [DefaultValue(1f)]
    public float? Fast { get; init; }

    [DefaultValue(false)]
    public bool? HighCutFilter { get; init; }

    /// <summary>
    /// Overlays only the non-null properties onto a copy. For example, a diff holding just Volume =
    /// 50, applied to an option with Volume 75, yields Volume 50 with everything else unchanged.
    /// </summary>
    public AzureVoiceOption Apply(AzureVoiceOption currentValue)
    {
        return currentValue with
        {
            VoiceName = VoiceName ?? currentValue.VoiceName,
            Rate = Rate ?? currentValue.Rate,
            Volume = Volume ?? currentValue.Volume,
            Fast = Fast ?? currentValue.Fast,
            HighCutFilter = HighCutFilter ?? currentValue.HighCutFilter,
        };
    }
}
