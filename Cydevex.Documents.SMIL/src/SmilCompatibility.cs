namespace Cydevex.Documents.SMIL;

/// <summary>
/// Passed to SmilCompatibilityHelper to pick the clip attribute names used when reading and
/// writing.
/// </summary>
public enum SmilCompatibility
{
    /// <summary>
    /// SMIL 1.0 (e.g. DAISY 2.02)
    /// </summary>
    Smil1,

    Daisy2,

    /// <summary>
    /// SMIL 2.0
    /// </summary>
    Smil2,

    Daisy3
}
