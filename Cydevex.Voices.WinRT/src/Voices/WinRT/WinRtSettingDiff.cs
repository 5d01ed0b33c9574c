using System.ComponentModel.DataAnnotations;

namespace Cydevex.Voices.WinRT;

/// <summary>
/// Windows標準読み上げ設定の変更 (Record型)
/// </summary>
public sealed record WinRtSettingDiff
{
    /// <summary>
    /// 話者のID
    /// </summary>
    public string? Id { get; init; }

    /// <summary>
    /// 音量
    /// </summary>
    [Range(0, 100)]
    public double? Volume { get; init; }

    /// <summary>
    /// 速さ
    /// </summary>
    [Range(0, 20)]
    public double? Rate { get; init; }

    /// <summary>
    /// アクセントの強さ
    /// </summary>
    public float? Fast { get; init; }

    /// <summary>
    /// ハイカットフィルタ
    /// </summary>
    public bool? HighCutFilter { get; init; }

    /// <summary>
    /// 現在の設定に差分を適用し、変更された新しい設定を返す
    /// </summary>
    /// <param name="setting">変更元の設定</param>
    public WinRtSetting Apply(WinRtSetting setting)
    {
        // Each null field falls back to the value in setting, and given values are copied
        // unclamped, so Volume and Rate are not held to the ranges on WinRtSetting. Fields the
        // diff has no member for (Pitch, the decode mode) keep the values in setting.
        return setting with
        {
            Id = Id ?? setting.Id,
            Volume = Volume ?? setting.Volume,
            Rate = Rate ?? setting.Rate,
            Fast = Fast ?? setting.Fast,
            HighCutFilter = HighCutFilter ?? setting.HighCutFilter
        };
    }
}
