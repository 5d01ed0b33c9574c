/*
 * Defines the built-in splitters offered by the application as shared static instances and
 * collects them into ApplicationDefined in display order. Each one is built with userDefined
 * false, unlike the instances the JSON converters create. Text-list entries match exact strings,
 * while regex entries match patterns such as a leading bullet or a bracketed span. The cut and
 * merge flags set on each entry decide where a cut falls around a match.
 */
using System.Collections.Generic;

namespace Cydevex.JukeDoX4.Recording.Options.Splitting;

public static class RecordingSplitters
{
    /// <summary>
    /// TextListSplitter sorts entries longest first, so "\r\n" stays ahead of "\r" and "\n" in
    /// Value whatever order is given here.
    /// </summary>
    public static IRecordingSplitter NewLine = new TextListSplitter("改行", ["\r\n", "\r", "\n"], cutStart: false, cutEnd: true, merge: true, userDefined: false);
    public static IRecordingSplitter Eol = new TextListSplitter("文末記号", ["。", "！", "!", "？", "?"], cutStart: false, cutEnd: true, merge: true, userDefined: false);
    public static IRecordingSplitter 句点 = new TextListSplitter("句点", ["。"], cutStart: false, cutEnd: true, merge: true, userDefined: false);
    public static IRecordingSplitter Period = new TextListSplitter("ピリオド", ["."], cutStart: false, cutEnd: true, merge: true, userDefined: false);
    /// <summary>
    /// Matches a dot only when whitespace follows it or where `$` matches, so the dot inside a
    /// token such as 3.14 is not a cut point.
    /// </summary>
    public static IRecordingSplitter PeriodSmart = new RegexSplitter("英文文末のピリオド",
            @"(\.(?=\s))|(\.$)",
            cutStart: false, cutEnd: true, merge: true, userDefined: false);
    public static IRecordingSplitter Exclamation = new TextListSplitter("感嘆符", ["！", "!"], cutStart: false, cutEnd: true, merge: true, userDefined: false);
    public static IRecordingSplitter Question = new TextListSplitter("疑問符", ["？", "?"], cutStart: false, cutEnd: true, merge: true, userDefined: false);
    public static IRecordingSplitter 読点 = new TextListSplitter("読点", ["、"], cutStart: false, cutEnd: true, merge: true, userDefined: false);
    public static IRecordingSplitter Comma = new TextListSplitter("カンマ", [","], cutStart: false, cutEnd: true, merge: true, userDefined: false);
    /// <summary>
    /// Allows any whitespace before the bullet, but only where `^` matches; it cuts before the
    /// match and does not merge.
    /// </summary>
    public static IRecordingSplitter HeadBullet = new RegexSplitter("行頭の中黒", @"^\s*・", cutStart: true, cutEnd: false, merge: false, userDefined: false);
    public static IRecordingSplitter HeadNumber = new RegexSplitter("行頭の番号", @"^\s*\d", cutStart: true, cutEnd: false, merge: false, userDefined: false);
    /// <summary>
    /// The character class excludes both brackets, so in nested brackets only the innermost span
    /// matches.
    /// </summary>
    public static IRecordingSplitter 鍵括弧 = new RegexSplitter("鍵括弧で囲まれたテキスト", @"「[^「」]*」", cutStart: true, cutEnd: true, merge: false, userDefined: false);
    public static IRecordingSplitter 角括弧 = new RegexSplitter("角括弧で囲まれたテキスト", @"\[[^\[\]]*\]", cutStart: true, cutEnd: true, merge: false, userDefined: false);
    /// <summary>
    /// Unlike the other bracket entries, this one cuts only at the start and merges consecutive
    /// matches.
    /// </summary>
    public static IRecordingSplitter 括弧 = new RegexSplitter("括弧で囲まれたテキスト", @"\([^\(\)]*\)", cutStart: true, cutEnd: false, merge: true, userDefined: false);
    public static IRecordingSplitter 全角括弧 = new RegexSplitter("全角括弧で囲まれたテキスト", @"（[^（）]*）", cutStart: true, cutEnd: true, merge: false, userDefined: false);
    public static IRecordingSplitter Quote = new RegexSplitter("クォートで囲まれたテキスト", @"""[^""]*""", cutStart: true, cutEnd: true, merge: false, userDefined: false);
    public static IRecordingSplitter SingleQuote = new RegexSplitter("シングルクォートで囲まれたテキスト", @"'[^']*'", cutStart: true, cutEnd: true, merge: false, userDefined: false);


    /// <summary>
    /// Static field initializers run in text order, so every field above is already built when this
    /// list is created. The list holds the same objects, so a change to Selected or a flag made
    /// through it is seen through the fields too. Reassigning a field afterwards does not change
    /// the list.
    /// </summary>
    public static IEnumerable<IRecordingSplitter> ApplicationDefined { get; } = [
        RecordingSplitters.NewLine,
            RecordingSplitters.Eol,
            RecordingSplitters.句点,
            RecordingSplitters.Period,
            RecordingSplitters.PeriodSmart,
            RecordingSplitters.Question,
            RecordingSplitters.Exclamation,
            RecordingSplitters.読点,
            RecordingSplitters.Comma,
            RecordingSplitters.HeadBullet,
            RecordingSplitters.HeadNumber,
            RecordingSplitters.鍵括弧, RecordingSplitters.角括弧, RecordingSplitters.括弧, RecordingSplitters.全角括弧,
            RecordingSplitters.Quote,
            RecordingSplitters.SingleQuote
        ];
}
