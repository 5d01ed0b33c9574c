/*
 * Immutable Windows read-aloud settings whose defaults and allowed ranges are declared through
 * attributes. Apply builds a modified copy from shared voice options. It replaces Volume, Rate and
 * Fast only where the matching Use flag is set and leaves every other property as it was.
 */
using Cydevex.Voices.Setting;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Cydevex.Voices.WinRT;

/// <summary>
/// Windows標準読み上げ設定 (Record型)
/// </summary>
public sealed record WinRtSetting
{
    /// <summary>
    /// プロパティ名
    /// </summary>
    public const string PropertyName = nameof(WinRtSetting);

    /// <summary>
    /// 話者のID
    /// </summary>
    [DefaultValue("")]
    public string Id { get; init; } = "";

    /// <summary>
    /// 音量
    /// </summary>
    [DefaultValue(1.0d)]
    [Range(0, 1.0d)]
    public double Volume { get; init; } = 1.0d;

    /// <summary>
    /// 音調
    /// </summary>
    [DefaultValue(1.0d)]
    [Range(0, 2.0d)]
    public double Pitch { get; init; } = 1.0d;

    /// <summary>
    /// 速さ
    /// </summary>
    [DefaultValue(1.0d)]
    [Range(0.5d, 6.0d)]
    public double Rate { get; init; } = 1.0d;

    /// <summary>
    /// アクセントの強さ
    /// </summary>
    [DefaultValue(1.0f)]
    [Range(0.01f, 10)]
    public float Fast { get; init; } = 1.0f;

    /// <summary>
    /// ハイカットフィルタを使用するかどうか
    /// </summary>
    [DefaultValue(false)]
    public bool HighCutFilter { get; init; }

    /// <summary>
    /// すべての音声を互換モードでデコードするかどうか
    /// </summary>
    [DefaultValue(false)]
    public bool AlwaysUseCompatibleDecodeMode { get; init; }

    /// <summary>
    /// 音声の共通オプションを適用して新しいインスタンスを返します
    /// </summary>
    /// <param name="voiceOption">音声の共通オプション</param>
    public WinRtSetting Apply(VoiceOption voiceOption)
    {
        double GetVolume(bool useSharedOption, float ratio, double currentValue)
        {
            // The shared volume ratio is clamped to 0..1, so 1.5 becomes 1 and -0.2 becomes 0.
            return !useSharedOption ? currentValue : double.Clamp(ratio, 0, 1);
        }
        double GetSpeed(bool useSharedOption, float ratio, double currentValue)
        {
            // The shared speed is offset by one, so 0 gives the default rate 1, 7 gives 8 clamped
            // to 6, and -0.8 gives 0.2 raised to 0.5.
            return !useSharedOption ? currentValue : double.Clamp(ratio + 1d, 0.5, 6);
        }

        // Fast is copied without clamping, so it may fall outside its 0.01..10 range, and this
        // instance itself is not modified.
        return this with
        {
            Volume = GetVolume(voiceOption.UseVolume, voiceOption.Volume, Volume),
            Rate = GetSpeed(voiceOption.UseSpeed, voiceOption.Speed, Rate),
            Fast = voiceOption.UseFast ? voiceOption.Fast : Fast,
        };
    }
}
