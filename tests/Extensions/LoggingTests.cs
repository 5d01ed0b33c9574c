/*
 * Logs one entry through a ZLogger provider whose clock is pinned to a fixed instant, then reads
 * the formatted timestamp from the LogBuffer that the processor fills.
 */
using Cydevex.Extensions.Logging.LogBuffer;
using Microsoft.Extensions.Logging;
using ZLogger;
using ZLogger.Providers;

namespace JukeDoX4.Tests.Extensions;

public sealed class LoggingTests
{
    private sealed class FixedTime(DateTimeOffset now) : TimeProvider
    {
        public override DateTimeOffset GetUtcNow() => now;
        /// <summary>
        /// With UTC as the local zone, the expected text does not depend on the zone of the machine
        /// running the test.
        /// </summary>
        public override TimeZoneInfo LocalTimeZone => TimeZoneInfo.Utc;
    }

    [Fact]
    public void An_afternoon_entry_shows_its_hour_on_the_24_hour_clock()
    {
        var buffer = new LogBuffer();
        var time = new FixedTime(new DateTimeOffset(2024, 1, 2, 15, 4, 5, 6, TimeSpan.Zero));
        using (var provider = new ZLoggerLogProcessorLoggerProvider(new BufferedLogProcessor(buffer), new ZLoggerOptions { TimeProvider = time }))
        {
            provider.CreateLogger("Test").ZLogInformation($"afternoon");
        }

        // The hour 15 rather than 03 requires a 24-hour field, and the 6 milliseconds must be
        // padded to three digits.
        Assert.Equal("2024/01/02 15:04:05.006", Assert.Single(buffer.Collection).Timestamp);
    }
}
