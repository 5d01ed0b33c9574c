/*
 * Max and Multiply compute through double milliseconds. DiffLower checks whether the absolute tick
 * difference is strictly below a threshold.
 */
namespace Cydevex.Extensions;

public static class TimeSpanMath
{
    public static TimeSpan Max(TimeSpan x, TimeSpan y)
    {
        var x_ms = x.TotalMilliseconds;
        var y_ms = y.TotalMilliseconds;
        return TimeSpan.FromMilliseconds(Math.Max(x_ms, y_ms));
    }

    public static TimeSpan Multiply(TimeSpan blockLengthFix, int count)
    {
        // FromMilliseconds throws OverflowException when the product is outside TimeSpan's range.
        return TimeSpan.FromMilliseconds(blockLengthFix.TotalMilliseconds * count);
    }

    public static bool DiffLower(this TimeSpan self, TimeSpan other, TimeSpan threshold)
    {
        // Example: 100 and 130 ticks with a threshold of 30 give a difference of 30, which is not
        // below 30, so the result is false.
        return Math.Abs(self.Ticks - other.Ticks) < threshold.Ticks;
    }
}
