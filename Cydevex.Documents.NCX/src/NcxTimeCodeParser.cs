/*
 * Converts DAISY 3 clock-value strings, optionally prefixed with "npt=", into TimeSpan values.
 * GetDaisy3TimeSpan strips the prefix and asks DetectFormat how many colon-separated parts the
 * string has, then dispatches to one of three parsers. Each parser scales its numbers by the
 * shared tick coefficients, sums them and truncates to whole ticks. Timecount values take their
 * unit from a suffix chosen by GetCoefficient.
 */
using System;
using System.Globalization;

namespace Cydevex.Documents.NCX;

internal static class NcxTimeCodeParser
{
    /// <summary>
    /// The numeric values only serve to pick a parser inside this class.
    /// </summary>
    private enum Daisy3TimeCodeFormat
    {
        FullClockValue = 0,
        PartialClockValue = 1,
        TimeCountValue = 2,
    }

    /// <summary>
    /// Coefficients are TimeSpan ticks per unit; one tick is 100 ns, so 1 ms is 10,000 ticks.
    /// </summary>
    private static readonly long msCoefficient = 10000;
    private static readonly long sCoefficient = 10000000;
    /// <summary>
    /// 60 seconds times 10,000,000 ticks.
    /// </summary>
    private static readonly long minCoefficient = 600000000;
    /// <summary>
    /// 60 minutes times 600,000,000 ticks; this exceeds int range, hence long.
    /// </summary>
    private static readonly long hCoefficient = 36000000000;

    /// <summary>
    /// For "npt=02:03.5": two parts give a partial clock value, 2 × 600,000,000 + 3.5 × 10,000,000
    /// = 1,235,000,000 ticks.
    /// </summary>
    public static TimeSpan GetDaisy3TimeSpan(string timecode)
    {
        // The prefix is removed first so it is never handed to the number parsers.
        timecode = timecode.Replace("npt=", "");
        var format = DetectFormat(timecode);

        return format switch
        {
            Daisy3TimeCodeFormat.FullClockValue => ParseFillClockValue(timecode),
            Daisy3TimeCodeFormat.PartialClockValue => ParsePartialClockValue(timecode),
            _ => ParseTimeCountValue(timecode),
        };
    }

    private static Daisy3TimeCodeFormat DetectFormat(string timecode)
    {
        // The colon count picks the format: "1:02:03.5" has three parts, "02:03.5" two, "3.5s"
        // one.
        var count = timecode.Split(':').Length;

        // Any other count, including a string with no colon, is treated as a timecount value.
        return count switch
        {
            2 => Daisy3TimeCodeFormat.PartialClockValue,
            3 => Daisy3TimeCodeFormat.FullClockValue,
            _ => Daisy3TimeCodeFormat.TimeCountValue,
        };
    }

    private static TimeSpan ParseFillClockValue(string timecode)
    {
        var values = timecode.Split(':');
        // Only the seconds field may carry a fraction; hours and minutes must be integers.
        var hs = long.Parse(values[0]);
        var mins = long.Parse(values[1]);
        var ss = double.Parse(values[2], CultureInfo.InvariantCulture);
        // For "1:02:03.5" this gives 36,000,000,000 + 1,200,000,000 + 35,000,000 = 37,235,000,000
        // ticks.
        var ticks = (long)((hs * hCoefficient) + (mins * minCoefficient) + (ss * sCoefficient));

        return TimeSpan.FromTicks(ticks);
    }

    private static TimeSpan ParsePartialClockValue(string timecode)
    {
        var values = timecode.Split(':');
        var mins = long.Parse(values[0]);
        var ss = double.Parse(values[1], CultureInfo.InvariantCulture);
        var ticks = (long)((mins * minCoefficient) + (ss * sCoefficient));

        return TimeSpan.FromTicks(ticks);
    }

    private static TimeSpan ParseTimeCountValue(string timecode)
    {
        var valueAndCoefficient = GetCoefficient(timecode);
        var coefficient = valueAndCoefficient.coefficient;
        // For "250ms": "250" × 10,000 = 2,500,000 ticks; the cast drops any fractional tick.
        var ticks = (long)(double.Parse(valueAndCoefficient.value, CultureInfo.InvariantCulture) * coefficient);

        return TimeSpan.FromTicks(ticks);
    }

    private static (long coefficient, string value) GetCoefficient(string timeCode)
    {
        // "ms" must be tested before the seconds fallback, since it also ends with "s".
        if (timeCode.EndsWith("ms", StringComparison.InvariantCultureIgnoreCase))
        {
            return (msCoefficient, timeCode.Replace("ms", ""));
        }

        if (timeCode.EndsWith("min", StringComparison.InvariantCultureIgnoreCase))
        {
            return (minCoefficient, timeCode.Replace("min", ""));
        }

        // With no suffix the value is read as seconds; "2.5min" above gives 1,500,000,000 ticks.
        return timeCode.EndsWith("h", StringComparison.InvariantCultureIgnoreCase) 
            ? (hCoefficient, timeCode.Replace("h", "")) 
            : (sCoefficient, timeCode.Replace("s", ""));
    }
}
