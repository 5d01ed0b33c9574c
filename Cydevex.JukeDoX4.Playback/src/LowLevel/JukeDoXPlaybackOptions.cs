using Cydevex.JukeDoX4.Documents;
using Cydevex.JukeDoX4.Playback.LowLevel.FileList;
using Cydevex.Voices.Playback;

namespace Cydevex.JukeDoX4.Playback.LowLevel;

/// <summary>
/// Options stay mutable after construction. The setters do no range checks, so a zero or negative
/// TimeSpan is kept as given.
/// </summary>
public sealed class JukeDoXPlaybackOptions
{
    /// <summary>
    /// Gets or sets a reasonable time span for delaying display after the caret has moved,
    /// where each reading unit will be displayed adequately per unit.
    /// </summary>
    public TimeSpan CharInterval { get; set; }
    
    /// <summary>
    /// Gets or sets the minimum time span that a unit will be displayed for
    /// because there is an upper limit to how many characters can be displayed by the program per second.
    /// </summary>
    public TimeSpan MinDisplay { get; set; }

    /// <summary>
    /// Gets or sets the factory for IReadingUnits that allows them to be opened from missing data.
    /// </summary>
    public IReadingUnitFactory ReadingUnitFactory { get; set; }

    /// <summary>
    /// All three values are required, and none of them is null-checked or validated here.
    /// </summary>
    public JukeDoXPlaybackOptions(
        TimeSpan charInterval,
        TimeSpan minDisplay,
        IReadingUnitFactory readingUnitFactory
        )
    {
        CharInterval = charInterval;
        MinDisplay = minDisplay;
        ReadingUnitFactory = readingUnitFactory;
    }
}
