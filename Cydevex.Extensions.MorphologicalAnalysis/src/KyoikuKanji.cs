namespace Cydevex.Extensions.MorphologicalAnalysis;

/// <summary>
/// Kyōiku kanji level.
/// </summary>
public enum KyoikuKanji
{
    /// <summary>
    /// None.
    /// </summary>
    None,

    /// <summary>
    /// First grade.
    /// </summary>
    FirstGrade = 1,

    /// <summary>
    /// Second grade.
    /// </summary>
    SecondGrade = 2,

    /// <summary>
    /// Third grade.
    /// </summary>
    ThirdGrade = 3,

    /// <summary>
    /// Fourth grade.
    /// </summary>
    FourthGrade = 4,

    /// <summary>
    /// Fifth grade.
    /// </summary>
    FifthGrade = 5,

    /// <summary>
    /// Sixth grade.
    /// </summary>
    SixthGrade = 6
}
