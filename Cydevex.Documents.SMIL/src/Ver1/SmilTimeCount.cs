using System.Globalization;
using System.Text;

namespace Cydevex.Documents.SMIL.Ver1;

/// <summary>
/// Time count utilities.
/// </summary>
public static class SmilTimeCount
{
    private static readonly long sCoef = TimeSpan.TicksPerSecond;

    /// <summary>
    /// Get Daisy-2 time span from given time code.
    /// </summary>
    /// <param name="timeCode"><see cref="TimeSpan"/> in npt=#.###s format.</param>
    /// <returns>Associated <see cref="TimeSpan"/> instance.</returns>
    public static TimeSpan? GetDaisy2TimeSpan(string? timeCode)
    {
        if (string.IsNullOrWhiteSpace(timeCode))
        {
            return null;
        }

        // Removes every "npt=" and every 's', not just the prefix and suffix. Example: "npt=12.5s"
        // becomes "12.5", which is 125,000,000 ticks. The cast truncates toward zero, and
        // non-numeric text throws FormatException.
        var builder = new StringBuilder(timeCode);
        _ = builder.Replace("npt=", string.Empty);
        _ = builder.Replace("s", string.Empty);

        return new TimeSpan((long)(double.Parse(builder.ToString(), CultureInfo.InvariantCulture) * sCoef));
    }


    /// <summary>
    /// Parse DAISY time format npt=#.###s into a TimeSpan object.
    /// </summary>
    /// <param name="timeCode">DAISY time span npt=#.###s</param>
    /// <returns>Parsed <see cref="TimeSpan"/>.</returns>
    /// <exception cref="ArgumentException">
    /// Given text does not start with "npt=" or does not end with "s".
    /// </exception>
    public static TimeSpan Parse(string timeCode)
    {
        // Unlike GetDaisy2TimeSpan, this requires both the prefix and the suffix, and null or
        // blank input is not turned into null.
        if (!timeCode.StartsWith("npt="))
        {
            throw new ArgumentException("npt=", nameof(timeCode));
        }

        if (!timeCode.EndsWith("s"))
        {
            throw new ArgumentException("npt=", nameof(timeCode));
        }

        var builder = new StringBuilder(timeCode);
        _ = builder.Replace("npt=", string.Empty);
        _ = builder.Replace("s", string.Empty);
        return new TimeSpan((long)(double.Parse(builder.ToString(), CultureInfo.InvariantCulture) * sCoef));
    }

    /// <summary>
    /// Format given TimeSpan instance into "npt=#.###s".
    /// </summary>
    /// <param name="timeSpan">Target TimeSpan object.</param>
    /// <returns>Formatted time span string.</returns>
    public static string Format(TimeSpan timeSpan)
    {
        // F3 gives milliseconds: 90 seconds becomes "npt=90.000s". The invariant culture keeps '.'
        // as the separator, so Parse can read it back.
        var sec = timeSpan.TotalMilliseconds/1000d;
        return string.Create(CultureInfo.InvariantCulture, $"npt={sec:F3}s");
    }
}
