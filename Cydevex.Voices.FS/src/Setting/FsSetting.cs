/*
 * Holds the full set of speech-synthesis settings as an immutable record, with defaults and Range
 * annotations on the numeric values. Apply folds a shared VoiceOption into a copy of the settings.
 * Volume, Speed and Fast are each replaced only when the option's matching Use flag is set. The
 * two local helpers turn the shared option's ratios into this engine's 0–9 integer steps.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Cydevex.Voices.FS.Parameters;
using Cydevex.Voices.Setting;

namespace Cydevex.Voices.FS.Setting;

/// <summary>
/// 変更可能なすべての設定項目
/// </summary>
public sealed record FsSetting
{
    /// <summary>
    /// The record's own type name as a constant, taken from nameof, so a rename keeps the string in
    /// step.
    /// </summary>
    public const string PropertyName = nameof(FsSetting);

    /// <summary>データ形式</summary>
    public PcmType PcmType { get; init; } = PcmType.ATTS_D_PCM_TYEP_16LINEAR;

    /// <summary>数字文字種別処理モード</summary>
    public LangParameterNumeric LangParameterNumeric { get; init; } = LangParameterNumeric.ATTS_D_MODE_NUM_AUTO;

    /// <summary>数字の後に付加された記号の読み上げモード</summary>
    public LangParameterSign LangParameterSign { get; init; } = LangParameterSign.ATTS_D_MODE_SIGN_OFF;

    /// <summary>言語処理系の解析モード</summary>
    public LangParameterParse LangParameterParse { get; init; }

    /// <summary>言語処理系の制御文字を制御文字として処理するか判断</summary>
    public LangParameterTextCommand LangParameterTextCommand { get; init; } = LangParameterTextCommand.ATTS_D_MODE_TEXTCMD_ON;

    /// <summary>出力文字幅を合成文字幅にマッピングするかのモード</summary>
    public LangParameterOutCharWidth LangParameterOutCharWidth { get; init; } = LangParameterOutCharWidth.ATTS_D_MODE_OUTCHAR_WIDTH_HALF;

    /// <summary>プライベート辞書ファイルの名前</summary>
    public string Name { get; init; } = "";

    /// <summary>発声速度</summary>
    [Range(0, 9)]
    public double Speed { get; init; } = 5d;

    /// <summary>基本読み上げ高さ</summary>
    [Range(1, 5)]
    public double Pitch { get; init; } = 3d;

    /// <summary>音量</summary>
    [Range(0, 9)]
    public double Volume { get; init; } = 7d;

    /// <summary>抑揚</summary>
    [Range(0, 3)]
    public double Intonation { get; init; } = 3d;

    /// <summary>声質</summary>
    [Range(0, 1)]
    public double Tone { get; init; }

    /// <summary>起伏率</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Range(0, 1)]
    public double Emphasise { get; init; }

    /// <summary>辞書有効率</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Range(0, 1)]
    public double MakeRatio { get; init; }

    /// <summary>速度倍率</summary>
    [Range(0, 9)]
    public double SpeedRate { get; init; } = 5d;

    /// <summary>早口設定</summary>
    public float Fast { get; init; } = 1f;

    /// <summary>辞書を使用するか</summary>
    public bool UseSapiDictionary { get; init; } = true;

    /// <summary>
    /// 共通設定の内容をこの設定に適用し、この設定の値が常に優先されるようにする
    /// </summary>
    /// <param name="voiceOption">共通設定値</param>
    /// <returns>新しい設定情報</returns>
    public FsSetting Apply(VoiceOption voiceOption)
    {
        // The current Volume is kept unless UseVolume is set, in which case the shared ratio is
        // converted to a 0–9 step.
        var volume = GetVolume(voiceOption.UseVolume, voiceOption.Volume, Volume);

        // SpeedRate is passed in, but the result depends only on the shared ratio or the current
        // Speed.
        var speed = GetSpeed(voiceOption.UseSpeed, voiceOption.Speed, Speed, SpeedRate);

        // The shared Fast value is taken as given, with no clamping or conversion.
        var fast = voiceOption.UseFast ? voiceOption.Fast : Fast;

        // The with expression copies every other property unchanged, so only these three can
        // differ from this instance.
        return this with { Volume = volume, Speed = speed, Fast = fast };

        // Clamps the ratio to 0..1, scales it by 9 and rounds with Math.Round's default to-even
        // midpoint rule. For example, 0.6 gives 5.4 and then 5, 0.5 gives 4.5 and then 4, and 1.3
        // is clamped to 1 and gives 9.
        static double GetVolume(bool useSharedOption, float ratio, double currentValue)
        {
            if (!useSharedOption) return currentValue;
            ratio = ratio switch
            {
                > 1f => 1f,
                < 0f => 0f,
                var v => v
            };

            return (int)Math.Round(ratio * 9) switch
            {
                < 0 => 0,
                > 9 => 9,
                var v => v
            };
        }

        // Treats ratio 0 as normal speed by shifting it to a multiplier around 1. Values within
        // 0.05 of 1 map to 5. Faster values step up every 0.15 from 1.1, and slower ones step down
        // every 0.05 to 0.75. For example, 0.3 gives 1.3 and then 7, and -0.12 gives 0.88 and then
        // 3.
        static double GetSpeed(bool useSharedOption, float ratio, double currentValue, double inSpeedRate)
        {
            if (!useSharedOption) return currentValue;

            _ = Convert.ToInt32(inSpeedRate);
            var value = ratio + 1;
            // Multipliers between 0.95 and 1.1 that are not close to 1, such as 1.07, also fall
            // through to 5.
            return Math.Abs(value - 1f) switch
            {
                < 0.05f => 5,
                _ => value switch
                {
                    >= 1.55f => 9,
                    >= 1.4f => 8,
                    >= 1.25f => 7,
                    >= 1.1f => 6,
                    <= 0.75f => 0,
                    <= 0.80f => 1,
                    <= 0.85f => 2,
                    <= 0.90f => 3,
                    <= 0.95f => 4,
                    _ => 5
                }
            };
        }
    }
}
