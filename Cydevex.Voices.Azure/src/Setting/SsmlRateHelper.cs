/*
 * Maps SsmlRate values to SSML prosody rate keywords, and an integer speed to an SsmlRate. Convert
 * uses these buckets: up to 3 (including negatives) gives XSlow, 4–7 gives Slow, 8–12 gives
 * Medium, 13–16 gives Fast, and above 16 gives XFast. For example, a speed of 10 gives Medium,
 * which becomes "medium". Default and any undefined enum value also yield "medium".
 */
namespace Cydevex.Voices.Azure.Setting;

public static class SsmlRateHelper
{
    /// <summary>
    /// SSMLにおける、レートを提供できるようにします。
    /// </summary>
    public static string GetSsmlValue(this SsmlRate ssmlRate)
        => ssmlRate switch
        {
            SsmlRate.Default => "medium",
            SsmlRate.XSlow => "x-slow",
            SsmlRate.Slow => "slow",
            SsmlRate.Medium => "medium",
            SsmlRate.Fast => "fast",
            SsmlRate.XFast => "x-fast",
            _ => "medium",
        };

    /// <summary>
    /// 速度から変換します。
    /// </summary>
    /// <param name="speed">正数(負数~正数)</param>
    public static SsmlRate Convert(this int speed) => speed switch
    {
        < 0 => SsmlRate.XSlow,
        <= 3 => SsmlRate.XSlow,
        <= 7 => SsmlRate.Slow,
        <= 12 => SsmlRate.Medium,
        <= 16 => SsmlRate.Fast,
        <= 20 => SsmlRate.XFast,
        > 20 => SsmlRate.XFast,
    };
}
