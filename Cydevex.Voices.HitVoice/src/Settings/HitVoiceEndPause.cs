/*
 * Maps the ten end-pause POST parameter codes (0 to 9) to their pause durations and back. ToSpan
 * builds DefaultValues from the code list. ToEndPause reverses it, and DisplayValue formats the
 * duration for display.
 */
using System;
using System.Linq;

namespace Cydevex.Voices.HitVoice.Settings;

/// <summary>
/// Hit-VoiceのPOSTパラメータの終了ポーズでユーザーに見せる表記
/// </summary>
/// <param name="Value">HTTP POST parameter</param>
/// <param name="RealValue">Real value</param>
public sealed record HitVoiceEndPause(int Value, TimeSpan RealValue)
{
    /// <summary>
    /// Shows whole seconds and tenths, so a 0.6 second pause displays as "0.6".
    /// </summary>
    public const string TimeSpanFormat = @"s\.f";
        
    public static int[] Values { get; } = [0,1,2,3,4,5,6,7,8,9];
    
    public static HitVoiceEndPause[] DefaultValues { get; } = Values
        .Select(x => new HitVoiceEndPause(x,ToSpan(x))).ToArray();

    public string DisplayValue => RealValue.ToString(TimeSpanFormat);
    
    /// <summary>
    /// The steps are uneven: they go up by 0.1 s to 0.4 s, then by 0.2 s to 1.0 s, then by 0.5 s.
    /// Any code outside 0 to 9 throws.
    /// </summary>
    public static TimeSpan ToSpan(int value) => value switch
    {
        0 => TimeSpan.FromSeconds(0.1),
        1 => TimeSpan.FromSeconds(0.2),
        2 => TimeSpan.FromSeconds(0.3),
        3 => TimeSpan.FromSeconds(0.4),
        4 => TimeSpan.FromSeconds(0.6),
        5 => TimeSpan.FromSeconds(0.8),
        6 => TimeSpan.FromSeconds(1.0),
        7 => TimeSpan.FromSeconds(1.5),
        8 => TimeSpan.FromSeconds(2.0),
        9 => TimeSpan.FromSeconds(2.5),
        _ => throw new ArgumentOutOfRangeException(nameof(value))
    };
    
    /// <summary>
    /// Rounding to whole milliseconds lets a TimeSpan built from fractional seconds, such as 1.5 s,
    /// match 1500 exactly. Any duration not in the table throws, even a near value such as 500 ms.
    /// </summary>
    public static int ToEndPause(TimeSpan value) => (int)Math.Round(value.TotalMilliseconds) switch
    {
        100 => 0,
        200 => 1,
        300 => 2,
        400 => 3,
        600 => 4,
        800 => 5,
        1000 => 6,
        1500 => 7,
        2000 => 8,
        2500 => 9,
        _ => throw new ArgumentOutOfRangeException(nameof(value))
    };
}
