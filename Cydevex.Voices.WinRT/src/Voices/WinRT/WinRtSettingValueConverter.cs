namespace Cydevex.Voices.WinRT;

public static class WinRtSettingValueConverter
{
    /// <summary>
    /// VOICEVOX の話速 (0 ~ 20) を WinRT SpeakingRate に変換する
    /// </summary>
    /// <remarks>
    /// <list type="table">
    /// <listheader>
    /// <term>VoiVox</term>
    /// <description>WinRt</description>
    /// </listheader>
    /// <item>
    /// <term>0→50％</term>
    /// <description>0.5</description>
    /// </item>
    /// <item>
    /// <term>1→55％</term>
    /// <description>0.55</description>
    /// </item>
    /// <item>
    /// <term>2→60％</term>
    /// <description>0.6</description>
    /// </item>
    /// <item>
    /// <term>3→65％</term>
    /// <description>0.65</description>
    /// </item>
    /// <item>
    /// <term>4→70％</term>
    /// <description>0.7</description>
    /// </item>
    /// <item>
    /// <term>5→75％</term>
    /// <description>0.75</description>
    /// </item>
    /// <item>
    /// <term>6→80％</term>
    /// <description>0.8</description>
    /// </item>
    /// <item>
    /// <term>7→85％</term>
    /// <description>0.85</description>
    /// </item>
    /// <item>
    /// <term>8→90％</term>
    /// <description>0.9</description>
    /// </item>
    /// <item>
    /// <term>9→95％</term>
    /// <description>0.95</description>
    /// </item>
    /// <item>
    /// <term>10→100％</term>
    /// <description>1.0</description>
    /// </item>
    /// <item>
    /// <term>11→110％</term>
    /// <description>1.1</description>
    /// </item>
    /// <item>
    /// <term>12→125％</term>
    /// <description>1.25</description>
    /// </item>
    /// <item>
    /// <term>13→150％</term>
    /// <description>1.5</description>
    /// </item>
    /// <item>
    /// <term>14→200％</term>
    /// <description>2.0</description>
    /// </item>
    /// <item>
    /// <term>15→250％</term>
    /// <description>2.5</description>
    /// </item>
    /// <item>
    /// <term>16→300％</term>
    /// <description>3.0</description>
    /// </item>
    /// <item>
    /// <term>17→350％</term>
    /// <description>3.5</description>
    /// </item>
    /// <item>
    /// <term>18→400％</term>
    /// <description>4.0</description>
    /// </item>
    /// <item>
    /// <term>19→500％</term>
    /// <description>5.0</description>
    /// </item>
    /// <item>
    /// <term>20→600％</term>
    /// <description>6.0</description>
    /// </item>
    /// </list>
    /// </remarks>
    /// <param name="svs">VOICEVOX の話速 (0 ~ 20)</param>
    /// <returns>有効範囲内に丸めてから<see cref="SpeakingRate"/>に変換した値</returns>
    public static double ToWinRtRate(int svs) => svs switch
    {
        < 0 => 0.5,
        0 => 0.5,
        1 => 0.55,
        2 => 0.6,
        3 => 0.65,
        4 => 0.7,
        5 => 0.75,
        6 => 0.8,
        7 => 0.85,
        8 => 0.9,
        9 => 0.95,
        10 => 1.0,
        11 => 1.1,
        12 => 1.25,
        13 => 1.5,
        14 => 2.0,
        15 => 2.5,
        16 => 3.0,
        17 => 3.5,
        18 => 4.0,
        19 => 5.0,
        20 => 6.0,
        > 20 => 6.0,
    };

    /// <summary>
    /// Windows 音量 (0 ~ 100) を WinRT Volume (0.0 ~ 1.0) に変換する
    /// </summary>
    /// <param name="svv">Windows 音量 (0 ~ 100)</param>
    /// <returns>有効範囲内に丸めてから WinRT<see cref="SpeechSynthesizer.Volume"/> に変換した値</returns>
    public static double ToWinVolume(int svv) => svv switch
    {
        < 0 => 0,
        > 100 => 100,
        _ => svv
    } /100.0; // 100 分率を 小数に直す
}
