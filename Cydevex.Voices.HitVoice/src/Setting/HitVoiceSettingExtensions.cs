/*
 * Produces a copy of a HitVoice setting in which volume, speed and the fast flag come from the
 * shared voice options when their Use flags are set, and otherwise keep their current values.
 */
using Cydevex.Voices.HitVoice.Settings;
using Cydevex.Voices.Setting;

namespace Cydevex.Voices.HitVoice.Setting;

/// <summary>
/// HitVoice設定拡張メソッドクラス
/// </summary>
public static class HitVoiceSettingExtensions
{
    /// <summary>
    /// 共通オプションを適用し、HitVoice設定インスタンスのクローンを返却します。
    /// </summary>
    /// <param name="self">HitVoice設定インスタンス</param>
    /// <param name="voiceOption">ボイスオプション</param>
    /// <returns>新しいHitVoice設定インスタンス</returns>
    public static HitVoiceSetting Apply(this HitVoiceSetting self, VoiceOption voiceOption)
    {
        static int GetVolume(bool useSharedOption, float ratio, int currentValue)
        {
            if (useSharedOption is false)
            {
                // 共通設定を使用しない
                return currentValue;
            }

            // 共通で設定された倍率を絶対値に変換
            ratio = ratio > 1 ? 1 : ratio < 0 ? 0 : ratio;
            // The ratio is clamped to 0–1 and scaled to 0–9, and halves round to even: 0.5 gives
            // 4.5, which rounds to 4.
            var value = Convert.ToInt32(Math.Round(ratio * 9f));
            return value > 9 ? 9 : value < 0 ? 0 : value;
        }

        static int GetSpeed(bool useSharedOption, float ratio, int currentValue)
        {
            if (useSharedOption is false)
            {
                // 共通設定を使用しない
                return currentValue;
            }

            // 共通で設定された倍率を絶対値に変換
            var diff = Convert.ToInt32(ratio / 0.035f);
            // Speed is centered on 5 with one step per 0.035 of ratio, and the ratio is not
            // clamped first: 0.07 gives 7, while -0.2 gives -6 steps, then -1, which is clamped to
            // 0.
            var value = 5 + diff;
            return value > 9 ? 9 : value < 0 ? 0 : value;
        }

        return self with
        {
            Volume = GetVolume(voiceOption.UseVolume, voiceOption.Volume, self.Volume),
            Speed = GetSpeed(voiceOption.UseSpeed, voiceOption.Speed, self.Speed),
            Fast = voiceOption.UseFast ? voiceOption.Fast : self.Fast
        };
    }
}
