using Cydevex.Extensions.EnumeratedType;
namespace Cydevex.Voices.HitVoice.Setting;
/// <summary>
/// 記号読み上げ方式を指定する
/// </summary>
public enum SignGroup
    {
    /// <summary>
    /// 図形
    /// </summary>
    [EnumDisplayName("図形")]
    G0 = 0,
    /// <summary>
    /// 数字
    /// </summary>
    [EnumDisplayName("数字")]
    G1 = 1,
    /// <summary>
    /// 単位
    /// </summary>
    [EnumDisplayName("単位")]
    G2 = 2,
    /// <summary>
    /// 年号
    /// </summary>
    [EnumDisplayName("年号")]
    G3 = 3,
    /// <summary>
    /// 省略
    /// </summary>
    [EnumDisplayName("省略")]
    G4 = 4,
    /// <summary>
    /// 罫線
    /// </summary>
    [EnumDisplayName("罫線")]
    G5 = 5,
    /// <summary>
    /// 数学
    /// </summary>
    [EnumDisplayName("数学")]
    G6 = 6,
    /// <summary>
    /// 括弧
    /// </summary>
    [EnumDisplayName("括弧")]
    G7 = 7,
    /// <summary>
    /// 絵文字
    /// </summary>
    [EnumDisplayName("絵文字")]
    G8 = 8,
    /// <summary>
    /// 記述
    /// </summary>
    [EnumDisplayName("記述")]
    G9 = 9,
    }
