/*
 * Holds one immutable set of synthesis parameters for the HitVoice engine as a sealed record, so
 * instances compare by value and are changed only by copying with a with-expression. Each backing
 * field's initializer supplies the default, and each public property is an init accessor over its
 * field. The Kind setter also routes its value into V3Kind or V4Kind. NativeKind, V4NativeKind and
 * FixedSpeed compute native argument values from the stored ones on every read.
 */
namespace Cydevex.Voices.HitVoice.Settings;

public sealed record HitVoiceSetting
{
    /// <summary>
    /// 話者種別
    /// </summary>
    private readonly int _kind;
    /// <summary>
    /// Starts at 0, while _v4Kind starts at 1000, so a fresh instance keeps a separate kind for
    /// each generation, and Kind writes into only one of them.
    /// </summary>
    private readonly int _v3Kind;
    private readonly int _v4Kind = 1000;
    /// <summary>
    /// Default 4, which FixedSpeed turns into native 9 - 4 = 5. FixedSpeed reverses the scale and
    /// pins values outside 0..9, so Speed -2 gives 9 and Speed 12 gives 0.
    /// </summary>
    private readonly int _speed = 4;
    private readonly int _pitch = 5;
    private readonly int _volume = 5;
    private readonly float _fast = 1f;
    private readonly int _intonation = 5;
    private readonly int _endPause = 4;
    private readonly HitVoiceEffect _effect;
    private readonly HitVoiceEmotion _emotion;
    private readonly bool _nasal = true;
    private readonly bool _unvoice = true;
    /// <summary>
    /// Default symbol list passed on through ReadSign; the type is nullable, so a caller may set
    /// null in place of a list.
    /// </summary>
    private readonly string? _readSign = "■□▲△▼▽◆◇○◎●☆★◯〇①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳ⅠⅡⅢⅣⅤⅥⅦⅧⅨⅩ㍉㌔㌢㍍㌘㌧㌃㌶㍑㍗㌍㌦㌣㌫㍊㌻Å㎜㎝㎞㎎㎏㎡㏄°′″℃￥￠＄￡％‰㍾㍽㍼㍻㏍№℡㊨㊧㊤㊥㊦㈱㈲㈹－＋＜＝＞±≪≫×÷（）＃＆＊＠↑→↓←※〒〓♪♭♯〆♂♀‐／";
    private readonly bool _readTime = true;
    private readonly bool _readDate = true;
    private readonly bool _readTel = true;
    private readonly bool _readMDate = true;
    private readonly bool _readDay = true;
    private readonly HitVoiceReadAlpha _readAlpha;
    private readonly HitVoiceReadNum _readNum;
    /// <summary>
    /// Flags value: three delimiters are OR-ed together, and Delimiter accepts any other
    /// combination of HitVoiceDelimiters members.
    /// </summary>
    private readonly HitVoiceDelimiters _delimiter = HitVoiceDelimiters.句点 | HitVoiceDelimiters.疑問符 | HitVoiceDelimiters.感嘆符;
    private readonly HitVoiceFormat _format = HitVoiceFormat.Fmt22KhzMono16BitPcm;
    private readonly bool _filter;
    private readonly bool _trimTailIfNonEolSymbol = true;
    private readonly bool _useSapiDictionary = true;
    private readonly bool _testPlayOnChange;

    /// <Summary>
    /// 声の種類 (<see cref="V3Kind"/>)
    /// </Summary>
    public int Kind
    {
        get => _kind;
        init
        {
            // Also sets V3Kind or V4Kind, as chosen by HitVoiceKind.IsV4Kind, and leaves the other
            // unchanged. In an object initializer, a V3Kind or V4Kind assigned after Kind
            // overwrites what this wrote without changing Kind, so the order of assignments
            // matters. A with-expression that changes Kind keeps the source's value for the
            // generation that was not chosen.
            _kind = value;
            // NativeKind applies the same IsV4Kind test to decide whether to convert Kind with
            // ToV4NativeKind or pass it through unchanged.
            if (HitVoiceKind.IsV4Kind(value))
                V4Kind = value;
            else
                V3Kind = value;
        }
    }

    /// <summary>
    /// <see cref="Kind"/> に対応する、Native 引数値。
    /// </summary>
    /// <remarks>
    /// V3系の値なら そのままの値を返す。
    /// V4系の値ならNativeの値に変換した値を返す。
    /// </remarks>
    public int NativeKind => HitVoiceKind.IsV4Kind(Kind) ? HitVoiceKind.ToV4NativeKind(Kind) : Kind;

    /// <summary>
    /// V3系の Kind。
    /// </summary>
    public int V3Kind
    {
        get => _v3Kind;
        init => _v3Kind = value;
    }

    /// <summary>
    /// H@R_Voiceプラグイン対応の Kind。
    /// </summary>
    public int V4Kind
    {
        // V4NativeKind converts this value on every read, even while Kind holds a V3 value, so it
        // can differ from NativeKind.
        get => _v4Kind;
        init => _v4Kind = value;
    }

    /// <summary>
    /// H@R_Voiceプラグイン対応 の Kind に対応した Native 引数値。
    /// </summary>
    public int V4NativeKind => HitVoiceKind.ToV4NativeKind(V4Kind);

    /// <Summary>
    /// 読み速度 (<see cref="FixedSpeed"/>)
    /// </Summary>
    public int Speed
    {
        get => _speed;
        init => _speed = value;
    }

    /// <Summary>
    /// 読み速度 / native 引数値
    /// </Summary>
    public int FixedSpeed => (Speed < 0) ? 9 : (Speed > 9) ? 0 : 9 - Speed;

    /// <Summary>
    /// 音程
    /// </Summary>
    public int Pitch
    {
        get => _pitch;
        init => _pitch = value;
    }

    /// <Summary>
    /// 音量
    /// </Summary>
    public int Volume
    {
        get => _volume;
        init => _volume = value;
    }

    /// <Summary>
    /// 音声の加工の早さ（判読性向上）
    /// （0.1 - 10.0 の範囲で変更可能です。）
    /// </Summary>
    public float Fast
    {
        // The value is stored as given; nothing in this record checks it against the range of 0.1
        // to 10.0.
        get => _fast;
        init => _fast = value;
    }

    /// <Summary>
    /// イントネーション
    /// </Summary>
    public int Intonation
    {
        get => _intonation;
        init => _intonation = value;
    }

    /// <Summary>
    /// 文末無音長
    /// </Summary>
    public int EndPause
    {
        get => _endPause;
        init => _endPause = value;
    }

    /// <Summary>
    /// エフェクト
    /// </Summary>
    public HitVoiceEffect Effect
    {
        get => _effect;
        init => _effect = value;
    }

    /// <Summary>
    /// 感情表現のオン・オフ
    /// </Summary>
    public HitVoiceEmotion Emotion
    {
        get => _emotion;
        init => _emotion = value;
    }

    /// <Summary>
    /// 鼻濁音処理のオン・オフ
    /// </Summary>
    public bool Nasal
    {
        get => _nasal;
        init => _nasal = value;
    }

    /// <Summary>
    /// 無声化処理のオン・オフ
    /// </Summary>
    public bool Unvoice
    {
        get => _unvoice;
        init => _unvoice = value;
    }

    /// <Summary>
    /// 記号補正用の文字列
    /// </Summary>
    public string? ReadSign
    {
        get => _readSign;
        init => _readSign = value;
    }

    /// <Summary>
    /// 時刻の読み上げ補正処理のオン・オフ
    /// </Summary>
    public bool ReadTime
    {
        get => _readTime;
        init => _readTime = value;
    }

    /// <Summary>
    /// 拡張日付読み上げ補正処理のオン・オフ
    /// </Summary>
    public bool ReadDate
    {
        get => _readDate;
        init => _readDate = value;
    }

    /// <Summary>
    /// 電話読み上げ補正処理のオン・オフ
    /// </Summary>
    public bool ReadTel
    {
        get => _readTel;
        init => _readTel = value;
    }

    /// <Summary>
    /// 月日用読み上げ補正処理のオン・オフ
    /// </Summary>
    public bool ReadMDate
    {
        get => _readMDate;
        init => _readMDate = value;
    }

    /// <Summary>
    /// 曜日補正用の辞書を使用するかどうか
    /// </Summary>
    public bool ReadDay
    {
        get => _readDay;
        init => _readDay = value;
    }

    /// <Summary>
    /// 英字の読み方
    /// </Summary>
    public HitVoiceReadAlpha ReadAlpha
    {
        get => _readAlpha;
        init => _readAlpha = value;
    }

    /// <Summary>
    /// 数値読み上げのタイプ
    /// </Summary>
    public HitVoiceReadNum ReadNum
    {
        get => _readNum;
        init => _readNum = value;
    }

    /// <Summary>
    /// 文の区切りとして扱う記号
    /// </Summary>
    public HitVoiceDelimiters Delimiter
    {
        get => _delimiter;
        init => _delimiter = value;
    }

    /// <Summary>
    /// 音声データのフォーマット
    /// </Summary>
    public HitVoiceFormat Format
    {
        get => _format;
        init => _format = value;
    }

    /// <Summary>
    /// 特殊記号の読み上げ補正処理のオン・オフ
    /// </Summary>
    public bool Filter
    {
        get => _filter;
        init => _filter = value;
    }

    /// <summary>
    /// 改行前に文章の終了を表す文字がない場合、改行前をトリムするかどうか
    /// </summary>
    public bool TrimTailIfNonEolSymbol
    {
        get => _trimTailIfNonEolSymbol;
        init => _trimTailIfNonEolSymbol = value;
    }

    /// <summary>
    /// Sapiユーザー辞書 (V4辞書) を使用するかどうか
    /// </summary>
    public bool UseSapiDictionary
    {
        get => _useSapiDictionary;
        init => _useSapiDictionary = value;
    }

    public bool TestPlayOnChange
    {
        // Defaults to false because _testPlayOnChange has no initializer. The same holds for
        // _filter, and the enum fields start at their zero values.
        get => _testPlayOnChange;
        init => _testPlayOnChange = value;
    }
}
