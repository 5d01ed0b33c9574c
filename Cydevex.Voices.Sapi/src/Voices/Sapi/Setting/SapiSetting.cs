using System.ComponentModel.DataAnnotations;
using System.Speech.AudioFormat;
using System.Speech.Synthesis;
using Cydevex.Voices.Setting;
using Cydevex.Voices.Store;
using Cydevex.Voices.Voice;

namespace Cydevex.Voices.Sapi.Setting;

/// <summary>
///  音声設定。
/// </summary>
/// <remarks>
///  値を変更するときは、新しいインスタンスを生成して下さい。
/// </remarks>
public sealed record SapiSetting
{
    /// <summary>
    ///  プロパティ名。
    /// </summary>
    public const string PropertyName = "SapiSetting";

    /// <summary>
    ///  音声IDを取得する
    /// </summary>
    /// <remarks>
    ///  <see cref="Cydevex.Voices.Sapi.Voice.SapiVoice.Id"/> の値が入ります。
    ///  <para>
    ///    存在しないIDだった場合は利用可能な音声から適当なものが自動で選択されます。
    ///  </para>
    /// </remarks>
    public string Voice { get; init; } = "";

    /// <summary>
    ///  音量 (声の音の大きさ) を取得する。
    /// </summary>
    /// <remarks>
    ///  <see cref="SpeechSynthesizer.Volume"/> または <see cref="AudioFormatConverter.Volume"/> に利用されます。
    /// </remarks>
    [Range(0, 100)]
    public int Volume
    {
        get;
        init;
    } = 75;

    /// <summary>
    ///  話す速さを取得する。
    /// </summary>
    /// <remarks>
    ///  <see cref="SpeechSynthesizer.Rate"/> に利用されます。
    ///  <para>10以外の値を指定した場合は<see cref="Fast"/>で早さの調整を行います。</para>
    /// </remarks>
    [Range(0, 20)]
    public int Speed
    {
        get;

        init;
    } = 10;

    /// <summary>
    ///  話す速さを取得する。
    /// </summary>
    /// <remarks>
    ///  再生速度を変える際に、時間軸修正ありで変更する場合の調整値です。
    ///  <para>再生速度が速くなった際に高音域峰を切るフィルタを利用した場合は<see cref="HighCutFilter"/>で早さの調整を行います。</para>
    /// </remarks>
    public float Fast
    {
        get;

        init;
    } = 1.0f;

    /// <summary>
    ///  再生速度が速くなった際に高音域峰を切るフィルタを利用するかどうかを取得する。
    /// </summary>
    /// <remarks>
    ///  再生速度を変える際に、時間軸修正ありで変更している際に設定する効果です。
    ///  <para>
    ///   <see cref="Fast"/>で再生速度を変更できます。
    ///  </para>
    ///  <para>
    ///    適用を行う場合は、変換速度が低下します。
    ///  </para>
    /// </remarks>
    public bool HighCutFilter
    {
        get;

        init;
    }

    /// <summary>
    ///  即時再生を行うかどうかを取得する。
    /// </summary>
    public bool TestPlayOnChange
    {
        get;

        init;
    }

    /// <summary>
    ///  調整値を反映した設定を作る。
    /// </summary>
    /// <param name="voiceOption">反映する設定の調整値。</param>
    /// <returns>
    ///  <see cref="VoiceOption.UseVolume"/>が<see langword="true"/>の場合、<see cref="VoiceOption.Volume"/>の値から<see cref="Volume"/>の値を作成します。<br/>
    ///  <see cref="VoiceOption.UseSpeed"/>が<see langword="true"/>の場合、<see cref="VoiceOption.Speed"/>の値から<see cref="Speed"/>の値を作成します。<br/>
    ///  <see cref="VoiceOption.UseFast"/>が<see langword="true"/>の場合、<see cref="VoiceOption.Fast"/>の値から<see cref="Fast"/>の値を作成します。
    /// </returns>
    public SapiSetting Apply(VoiceOption voiceOption)
    {
        // Maps a shared ratio of 0.0 to 1.0 onto the 0 to 100 volume, so 0.756 becomes 76. Without
        // the shared option the current value is kept.
        static int GetVolume(bool useSharedOption, float ratio, int currentValue)
        {
            if (!useSharedOption)
            {
                return currentValue;
            }

            // Ratios outside 0.0 to 1.0 are pinned to the nearer end, so 1.3 gives 100 and -0.2
            // gives 0.
            var value = ratio is > 1.0f or < 0.0f
                ? ratio > 1.0f ? 1.0f : 0.0f
                : ratio;

            return Math.Clamp(
                Convert.ToInt32(Math.Round(value * 100)),
                0,
                100);
        }

        // The ratio is an offset from normal speed, where 0.0 maps to the middle value 10.
        static int GetSpeed(bool useSharedOption, float ratio, int currentValue)
        {
            if (!useSharedOption)
            {
                return currentValue;
            }

            // 元の調整値が1.0fだった場合に10を返す。
            var speedFactor = ratio + 1.0f;
            if (speedFactor <= 0.0f)
            {
                return 0;
            }

            // Offsets smaller than 0.05 either way return 10 without using the logarithm.
            if (Math.Abs(speedFactor - 1.0) < 0.05)
            {
                return 10;
            }

            // NOTE: 再生速度が遅くなる方向に6段階調整、速くなる方向に9段階調整できるように指数関数で調整を行う。
            //
            // f(x) = 1.115 ^ x = 1.0f + ratio
            // x = log(1.115, 1.0f + ratio)
            var calc = Math.Log(speedFactor, 1.115);

            // Each step is a factor of 1.115 in 1.0 + ratio. Ratio 0.25 gives 2.05 and rounds to
            // 12, and -0.5 gives -6.37 and rounds to 4. 1.0 + ratio must stay above zero for the
            // logarithm.
            var value = Convert.ToInt32(Math.Round(10 + calc));
            // Ratio 3.0 gives 23 here, which is clamped to 20.
            return Math.Clamp(value, 0, 20);
        }

        // Returns a copy in which Voice, HighCutFilter and TestPlayOnChange are unchanged. Fast is
        // taken from the option as is, with no range check.
        return this with
        {
            Volume = GetVolume(voiceOption.UseVolume, voiceOption.Volume, Volume),
            Speed = GetSpeed(voiceOption.UseSpeed, voiceOption.Speed, Speed),
            Fast = voiceOption.UseFast
                ? voiceOption.Fast
                : Fast,
        };
    }
}
