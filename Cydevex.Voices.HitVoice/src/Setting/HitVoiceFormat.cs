namespace Cydevex.Voices.HitVoice.Setting;
/// <summary>
/// 音声を出力するフォーマットを指定する
/// </summary>
public enum HitVoiceFormat
    {
    /// <summary>
    /// 8 kHz, Mono, 8 Bit PCM
    /// </summary>
    Fmt8KhzMono8BitPcm = 0,
    /// <summary>
    /// 16 kHz, Mono, 8 Bit PCM
    /// </summary>
    Fmt16KhzMono8BitPcm,
    /// <summary>
    /// 8 kHz, Mono, 16 Bit PCM
    /// </summary>
    Fmt8KhzMono16BitPcm,
    /// <summary>
    /// 16 kHz, Mono, 16 Bit PCM
    /// </summary>
    Fmt16KhzMono16BitPcm,
    /// <summary>
    /// 8 kHz, Mono, u-Law記録
    /// </summary>
    Fmt8KhzMonoULaw,
    /// <summary>
    /// 16 kHz, Mono, u-Law記録
    /// </summary>
    Fmt16KhzMonoULaw,
    /// <summary>
    /// 11 kHz, Mono, 8 Bit PCM
    /// </summary>
    Fm11KhzMono8BitPcm,
    /// <summary>
    /// 22 kHz, Mono, 8 Bit PCM
    /// </summary>
    Fmt22KhzMono8BitPcm,
    /// <summary>
    /// 	11 kHz, Mono, 16 Bit PCM
    /// </summary>
    Fmt11KhzMono16BitPcm,
    /// <summary>
    /// 22 kHz, Mono, 16 Bit PCM
    /// </summary>
    Fmt22KhzMono16BitPcm,
    /// <summary>
    /// 11 kHz, Mono, u-Law記録
    /// </summary>
    Fmt11KhzMonoULaw,
    /// <summary>
    /// 22 kHz, Mono, u-Law記録
    /// </summary>
    Fmt22KhzMonoULaw,
    }
