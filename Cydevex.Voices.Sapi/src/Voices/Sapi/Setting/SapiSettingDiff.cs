using System.ComponentModel.DataAnnotations;
using System.Speech.AudioFormat;
using System.Speech.Synthesis;
using Cydevex.Voices.Setting;

namespace Cydevex.Voices.Sapi.Setting;

/// <summary>
///  音声設定の差分。
/// </summary>
/// <remarks>
///  値を変更するときは、新しいインスタンスを生成して下さい。
/// </remarks>
public sealed record SapiSettingDiff
{
    /// <summary>
    ///  音声IDを取得する
    /// </summary>
    /// <remarks>
    ///  <see cref="Cydevex.Voices.Sapi.Voice.SapiVoice.Id"/> の値が入ります。
    ///  <para>
    ///    存在しないIDだった場合は利用可能な音声から適当なものが自動で選択されます。
    ///  </para>
    /// </remarks>
    public string? Voice { get; init; }

    /// <summary>
    ///  音量 (声の音の大きさ) を取得する。
    /// </summary>
    /// <remarks>
    ///  <see cref="SpeechSynthesizer.Volume"/> または <see cref="AudioFormatConverter.Volume"/> に利用されます。
    /// </remarks>
    [Range(0, 100)]
    public int? Volume
    {
        // Null means Apply keeps the target's volume, while 0 is a real value.
        get;
        init;
    }

    /// <summary>
    ///  話す速さを取得する。
    /// </summary>
    /// <remarks>
    ///  <see cref="SpeechSynthesizer.Rate"/> に利用されます。
    ///  <para>10以外の値を指定した場合は<see cref="Fast"/>で早さの調整を行います。</para>
    /// </remarks>
    [Range(0, 20)]
    public int? Speed
    {
        get;
        init;
    }

    /// <summary>
    ///  話す速さを取得する。
    /// </summary>
    /// <remarks>
    ///  再生速度を変える際に、時間軸修正ありで変更する場合の調整値です。
    ///  <para>再生速度が速くなった際に高音域峰を切るフィルタを利用した場合は<see cref="HighCutFilter"/>で早さの調整を行います。</para>
    /// </remarks>
    public float? Fast
    {
        get;
        init;
    }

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
    public bool? HighCutFilter
    {
        get;
        init;
    }

    /// <summary>
    ///  差分を反映した設定を作る。
    /// </summary>
    /// <param name="setting">適用先の設定。</param>
    /// <returns>
    ///  値が設定されている項目はこの差分の値、それ以外は<paramref name="setting"/>の値を持つ設定。
    /// </returns>
    public SapiSetting Apply(SapiSetting setting)
    {
        // Each null member of this diff keeps the value from setting. TestPlayOnChange has no
        // member here and is not copied, so the result always has false. Values are taken without
        // checking the Range limits.
        return new SapiSetting
        {
            Voice = Voice ?? setting.Voice,
            Volume = Volume ?? setting.Volume,
            Speed = Speed ?? setting.Speed,
            Fast = Fast ?? setting.Fast,
            HighCutFilter = HighCutFilter ?? setting.HighCutFilter
        };
    }
}
