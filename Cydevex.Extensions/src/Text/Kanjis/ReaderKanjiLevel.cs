/*
 * Lists kanji reading levels: None, the JLPT levels from N5 to N1, then the six elementary school
 * grades, each with a Japanese display name given through EnumDisplayName. None has the default
 * value 0 and the rest follow in declaration order.
 */
using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.Extensions.Text.Kanjis;

public enum ReaderKanjiLevel
{
    [EnumDisplayName("なし")]
    None,

    [EnumDisplayName("日本語能力検定試験N5")]
    JlptN5,

    [EnumDisplayName("日本語能力検定試験N4")]
    JlptN4,

    [EnumDisplayName("日本語能力検定試験N3")]
    JlptN3,

    [EnumDisplayName("日本語能力検定試験N2")]
    JlptN2,

    [EnumDisplayName("日本語能力検定試験N1")]
    JlptN1,

    [EnumDisplayName("小学校一年生")]
    KyoikuKanjiFirstGrade,

    [EnumDisplayName("小学校二年生")]
    KyoikuKanjiSecondGrade,

    [EnumDisplayName("小学校三年生")]
    KyoikuKanjiThirdGrade,

    [EnumDisplayName("小学校四年生")]
    KyoikuKanjiFourthGrade,

    [EnumDisplayName("小学校五年生")]
    KyoikuKanjiFifthGrade,

    [EnumDisplayName("小学校六年生")]
    KyoikuKanjiSixthGrad6,
}
