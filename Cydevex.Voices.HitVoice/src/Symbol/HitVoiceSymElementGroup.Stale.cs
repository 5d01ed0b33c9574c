using Cydevex.Extensions.EnumeratedType;
using System.ComponentModel.DataAnnotations;
namespace Cydevex.Voices.HitVoice.Symbol;

/// <summary>
/// 文章要素コード
/// </summary>
public enum HitVoiceSymElementGroup
{
    /// <summary>
    /// ア行
    /// </summary>
    [EnumDisplayName("ア行")]
    A,
    /// <summary>
    /// カ行
    /// </summary>
    [EnumDisplayName("カ行")]
    Ka,
    /// <summary>
    /// カ行無声化
    /// </summary>
    [EnumDisplayName("カ行無声化")]
    KaU,
    /// <summary>
    /// サ行
    /// </summary>
    [EnumDisplayName("サ行")]
    Sa,
    /// <summary>
    /// サ行無声化
    /// </summary>
    [EnumDisplayName("サ行無声化")]
    SaU,
    /// <summary>
    /// タ行
    /// </summary>
    [EnumDisplayName("タ行")]
    Ta,
    /// <summary>
    /// タ行無声化
    /// </summary>
    [EnumDisplayName("タ行無声化")]
    TaU,
    /// <summary>
    /// ナ行
    /// </summary>
    [EnumDisplayName("ナ行")]
    Na,
    /// <summary>
    /// ハ行
    /// </summary>
    [EnumDisplayName("ハ行")]
    Ha,
    /// <summary>
    /// ハ行無声化
    /// </summary>
    [EnumDisplayName("ハ行無声化")]
    HaU,
    /// <summary>
    /// マ行
    /// </summary>
    [EnumDisplayName("マ行")]
    Ma,
    /// <summary>
    /// ヤ行
    /// </summary>
    [EnumDisplayName("ヤ行")]
    Ya,
    /// <summary>
    /// ラ行
    /// </summary>
    [EnumDisplayName("ラ行")]
    Ra,
    /// <summary>
    /// ワ行
    /// </summary>
    [EnumDisplayName("ワ行")]
    Wa,
    /// <summary>
    /// ガ行
    /// </summary>
    [EnumDisplayName("ガ行")]
    Ga,
    /// <summary>
    /// ガ行
    /// </summary>
    [EnumDisplayName("ガ行")]
    GaN,
    /// <summary>
    /// ザ行
    /// </summary>
    [EnumDisplayName("ザ行")]
    Za,
    /// <summary>
    /// ダ行
    /// </summary>
    [EnumDisplayName("ダ行")]
    Da,
    /// <summary>
    /// バ行
    /// </summary>
    [EnumDisplayName("バ行")]
    Ba,
    /// <summary>
    /// パ行
    /// </summary>
    [EnumDisplayName("パ行")]
    Pa,
    /// <summary>
    /// パ行無声化
    /// </summary>
    [EnumDisplayName("パ行無声化")]
    PaU,
    /// <summary>
    /// ウァ
    /// </summary>
    [EnumDisplayName("ウァ")]
    Uy,
    /// <summary>
    /// キャ行
    /// </summary>
    [EnumDisplayName("キャ行")]
    Kiy,
    /// <summary>
    /// クァ行
    /// </summary>
    [EnumDisplayName("クァ行")]
    Kuy,
    /// <summary>
    /// シャ行
    /// </summary>
    [EnumDisplayName("シャ行")]
    Siy,
    /// <summary>
    /// シャ行無声化
    /// </summary>
    [EnumDisplayName("シャ行無声化")]
    SiyU,
    /// <summary>
    /// スィ
    /// </summary>
    [EnumDisplayName("スィ")]
    Suy,
    /// <summary>
    /// チャ行
    /// </summary>
    [EnumDisplayName("チャ行")]
    Tiy,
    /// <summary>
    /// ツァ行
    /// </summary>
    [EnumDisplayName("ツァ行")]
    Tuy,
    /// <summary>
    /// ティ行
    /// </summary>
    [EnumDisplayName("ティ行")]
    Tey,
    /// <summary>
    /// トゥ
    /// </summary>
    [EnumDisplayName("トゥ")]
    Toy,
    /// <summary>
    /// ニャ行
    /// </summary>
    [EnumDisplayName("ニャ行")]
    Niy,
    /// <summary>
    /// ヒャ行
    /// </summary>
    [EnumDisplayName("ヒャ行")]
    Hiy,
    /// <summary>
    /// ファ行
    /// </summary>
    [EnumDisplayName("ファ行")]
    Huy,
    /// <summary>
    /// ミャ行
    /// </summary>
    [EnumDisplayName("ミャ行")]
    Miy,
    /// <summary>
    /// リャ行
    /// </summary>
    [EnumDisplayName("リャ行")]
    Riy,
    /// <summary>
    /// ヴァ行
    /// </summary>
    [EnumDisplayName("ヴァ行")]
    Vy,
    /// <summary>
    /// ギャ行
    /// </summary>
    [EnumDisplayName("ギャ行")]
    Giy,
    /// <summary>
    /// グァ行
    /// </summary>
    [EnumDisplayName("グァ行")]
    Guy,
    /// <summary>
    /// ジャ行
    /// </summary>
    [EnumDisplayName("ジャ行")]
    Ziy,
    /// <summary>
    /// ズィ
    /// </summary>
    [EnumDisplayName("ズィ")]
    Zuy,
    /// <summary>
    /// ディ
    /// </summary>
    [EnumDisplayName("ディ")]
    Dey,
    /// <summary>
    /// ドゥ
    /// </summary>
    [EnumDisplayName("ドゥ")]
    Duy,
    /// <summary>
    /// ビャ行
    /// </summary>
    [EnumDisplayName("ビャ行")]
    Biy,
    /// <summary>
    /// ピャ行
    /// </summary>
    [EnumDisplayName("ピャ行")]
    Piy,
    /// <summary>
    /// 発音
    /// </summary>
    [EnumDisplayName("発音")]
    Pronounce,
    /// <summary>
    /// 文末
    /// </summary>
    [EnumDisplayName("文末")]
    Eol,
    /// <summary>
    /// アクセント
    /// </summary>
    [EnumDisplayName("アクセント")]
    Accent,
    /// <summary>
    /// 区切り
    /// </summary>
    [EnumDisplayName("区切り")]
    Splitter,
    /// <summary>
    /// 無声化
    /// </summary>
    [EnumDisplayName("無声化")]
    UnVoice,
    /// <summary>
    /// ポーズ
    /// </summary>
    [EnumDisplayName("ポーズ")]
    Pause,
    /// <summary>
    /// 速度
    /// </summary>
    [EnumDisplayName("速度")]
    Speed,
    /// <summary>
    /// ピッチ
    /// </summary>
    [EnumDisplayName("ピッチ")]
    Pitch,
    /// <summary>
    /// イントネーション
    /// </summary>
    [EnumDisplayName("イントネーション")]
    Intonation
}
