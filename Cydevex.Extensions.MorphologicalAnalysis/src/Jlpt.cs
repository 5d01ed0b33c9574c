namespace Cydevex.Extensions.MorphologicalAnalysis;

/// <summary>
/// JLPT Vocabulary Level.
/// </summary>
[Flags]
public enum Jlpt
{
    /// <summary>
    /// None.
    /// </summary>
    None = 0,

    /// <summary>
    /// The most difficult level, JLPT N1.
    /// </summary>
    N1 = 1,

    /// <summary>
    /// Level for professional use, JLPT N2.
    /// </summary>
    N2 = 2,

    /// <summary>
    /// The level required for everyday conversation, JLPT N3.
    /// </summary>
    N3 = 3,

    /// <summary>
    /// The level required for simple everyday communication, JLPT N4.
    /// </summary>
    N4 = 4,

    /// <summary>
    /// The first step of the JLPT, JLPT N5.
    /// </summary>
    N5 = 5,
}
