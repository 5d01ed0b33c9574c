/*
 * Holds an immutable set of optional hit voice settings, where a null property carries no value.
 * Kind is the one property with logic: setting it also copies the value into V3Kind or V4Kind, as
 * chosen by HitVoiceKind.IsV4Kind.
 */
using Cydevex.Voices.HitVoice.Settings;

namespace Cydevex.Voices.HitVoice.Setting;

public sealed record HitVoiceSettingDiff
{
    private readonly int? _kind;
    
    public int? Kind
    {
        get => _kind;
        // Object initializers assign in written order. A V3Kind or V4Kind written after Kind
        // overrides the copy made here, and one written before it is overwritten. A null Kind
        // leaves both untouched.
        init
        {
            _kind = value;
            if (!value.HasValue) return;
            if (HitVoiceKind.IsV4Kind(value.Value)) V4Kind = value;
            else V3Kind = value;
        }
    }

    /// <summary>
    /// Kind fills only one of these two. The other stays null unless it is set directly.
    /// </summary>
    public int? V3Kind { get; init; }
    public int? V4Kind { get; init; }

    public int? Speed { get; init; }
    public int? Pitch { get; init; }
    public int? Volume { get; init; }
    
    public float? Fast { get; init; }
    public int? Intonation { get; init; }
    public int? EndPause { get; init; }
    public HitVoiceEffect? Effect { get; init; }
    public HitVoiceEmotion? Emotion { get; init; }
    
    public bool? Nasal { get; init; }
    /// <summary>
    /// 無声化.
    /// </summary>
    public bool? Unvoice { get; init; }
    
    /// <summary>
    /// 符号を読むか.
    /// </summary>
    public string? ReadSign { get; init; }

    /// <summary>
    /// 時刻として読むか.
    /// </summary>
    public bool? ReadTime { get; init; }
    
    /// <summary>
    /// 日付として読むか.
    /// </summary>
    public bool? ReadDate { get; init; }
    
    /// <summary>
    /// 電話番号として読むか.
    /// </summary>
    public bool? ReadTel { get; init; }

    /// <summary>
    /// 日付 (\d{2}-\d{2}) として読むか.
    /// </summary>
    public bool? ReadMDate { get; init; }
    
    /// <summary>
    /// 曜日として読むか.
    /// </summary>
    public bool? ReadDay { get; init; }
    
    public HitVoiceReadAlpha? ReadAlpha { get; init; }
    public HitVoiceReadNum? ReadNum { get; init; }
    public HitVoiceDelimiters? Delimiter { get; init; }

    /// <summary>
    /// たたかれる言葉を自動で読み方辞書する.
    /// </summary>
    public bool? Filter { get; init; }
}
