/*
 * Holds voice playback settings as an init-only record with defaults. These cover volume, speech
 * speed and fast-forward speed, each paired with a Use flag, plus the test-playback language, the
 * test text and the engine names.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using Cydevex.Extensions.Languages;


namespace Cydevex.Voices.Setting;

/// <summary>
/// Because this is a record, changed copies are made with with-expressions and instances compare by
/// value.
/// </summary>
public sealed record VoiceOption
{
    /// <summary>
    /// 既定の日本語エンジン
    /// </summary>
    [JsonIgnore]
    public const string DefaultJapaneseEngine = "日本語音声";

    #region 音声オプション

    public bool UseVolume { get; init; } = true;

    /// <summary>
    /// 音量
    /// (0.0～1.0)
    /// </summary>
    [Range(0D, 1D)]
    public float Volume { get; init; } = 1.0F;

    /// <summary>
    /// The Range attribute on Speed allows -1 to 6 with a default of 0, while Fast below has no
    /// range attribute.
    /// </summary>
    public bool UseSpeed { get; init; } = true;

    /// <summary>
    /// 読み上げ音声の話速。
    /// </summary>
    [Range(-1D, 6.0D)]
    public float Speed { get; init; } = 0.0F;

    /// <summary>
    /// 早送り時にスキップする速度を使用する
    /// </summary>
    public bool UseFast { get; init; } = true;

    /// <summary>
    /// 早送り音声の話速。
    /// </summary>
    public float Fast { get; init; } = 1.0F;
    #endregion

    #region テスト読み上げ

    /// <summary>
    /// テスト読み上げで使用する言語タグ
    /// </summary>
    public LanguageTag TestPlayLanguageTag { get; init; } = KnownLanguageTags.Japanese;

    /// <summary>
    /// テスト読み上げで使用するテキスト
    /// </summary>
    public string TestPlayText { get; init; } = "Test play.";

    public string JapaneseEngine { get; init; } = DefaultJapaneseEngine;

    public string NoJapaneseEngine { get; init; } = "SAPI音声";

    /// <summary>
    /// This defaults to the same constant as JapaneseEngine, so both names start out equal.
    /// </summary>
    public string AnyLanguageEngine { get; init; } = DefaultJapaneseEngine;

    #endregion
}
