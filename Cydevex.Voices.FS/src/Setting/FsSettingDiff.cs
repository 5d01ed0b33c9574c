/*
 * Carries an optional override for some FsSetting values, where null means "leave unchanged".
 * Apply merges the overrides onto an existing FsSetting and returns a new record. PcmType, the
 * language parameters and UseSapiDictionary have no counterpart here, so they always come from the
 * current value.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Cydevex.Voices.FS.Setting;

public sealed record FsSettingDiff
{
    public string? Name { get; init; }

    /// <summary>
    /// The Range limits mirror FsSetting's, so a validated diff keeps the merged setting within its
    /// own ranges.
    /// </summary>
    [Range(0, 9)]
    public double? Speed { get; init; }

    [Range(1, 5)]
    public double? Pitch { get; init; }

    [Range(0, 9)]
    public double? Volume { get; init; }

    [Range(0, 3)]
    public double? Intonation { get; init; }

    [Range(0, 1)]
    public double? Tone { get; init; }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [Range(0, 1)]
    public double? Emphasise { get; init; }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [Range(0, 1)]
    public double? MakeRatio { get; init; }

    [Range(0, 9)]
    public double? SpeedRate { get; init; }

    public float? Fast { get; init; }

    /// <summary>
    /// このデータを現在の値にマージし、新しい設定情報を生成する
    /// </summary>
    /// <param name="currentValue">現在の値</param>
    /// <returns>新しい設定情報</returns>
    public FsSetting Apply(FsSetting currentValue)
    {
        // Each property falls back to the current value when null. For example, a diff with only
        // Speed = 7 yields a copy that differs only in Speed. A Name of "" is non-null, so it does
        // replace the current name.
        var newValue = currentValue with
        {
            Name = Name ?? currentValue.Name,
            Speed = Speed ?? currentValue.Speed,
            Pitch = Pitch ?? currentValue.Pitch,
            Volume = Volume ?? currentValue.Volume,
            Intonation = Intonation ?? currentValue.Intonation,
            Tone = Tone ?? currentValue.Tone,
            Emphasise = Emphasise ?? currentValue.Emphasise,
            MakeRatio = MakeRatio ?? currentValue.MakeRatio,
            SpeedRate = SpeedRate ?? currentValue.SpeedRate,
            Fast = Fast ?? currentValue.Fast
        };
        return newValue;
    }
}
