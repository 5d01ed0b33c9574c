/*
 * Defines the tags that file-name templates may contain, each with a description and a function
 * that turns a RecordingUnit into the text that replaces the tag. Apply substitutes a single tag,
 * and CleanInvalidTag strips any bracketed text left over. Every tag keeps its angle brackets, so
 * "<t>" never matches inside "<ti>" or "<tcp>", and the order of substitution does not matter.
 */
using System.Text.RegularExpressions;

namespace Cydevex.JukeDoX4.Recording.Options.Folder;

public sealed record RecordingFileTemplateVariable(string Tag, string Description, Func<RecordingUnit, string> Func)
{
    public string Apply(string input, RecordingUnit unit)
    {
        // The value is computed once per call even when the tag occurs several times in the input.
        var o = Func.Invoke(unit);
        // Replaces every occurrence, for example "<i>-<i>" with Index 3 gives "3-3"; input without
        // the tag is returned unchanged.
        return input.Replace(Tag, o, StringComparison.InvariantCulture);
    }


    public static string CleanInvalidTag(string template)
    {
        // The lazy pattern removes each shortest "<...>" span, known tag or not, and the two
        // Replace calls then drop unpaired brackets, so "a<x>b<" becomes "ab".
        return Regex.Replace(template, @"<.*?>", "").Replace("<", "").Replace(">", "");
    }

    /// <summary>
    /// Being an iterator, each enumeration creates new instances, so callers that need a stable
    /// list materialize it once.
    /// </summary>
    public static IEnumerable<RecordingFileTemplateVariable> GetVariables()
    {
        yield return new RecordingFileTemplateVariable("<i>", "通し番号", item => item.Index.ToString());
        yield return new RecordingFileTemplateVariable("<f>", "ファイル名", item => item.DocumentOrigin.FileNameWithoutExtension);
        // Missing parts fall back to an empty string, except "<ci>", which yields "0" when there
        // is no chapter.
        yield return new RecordingFileTemplateVariable("<c>", "チャプター名", item => item.Chapter?.ChapterName ?? "");
        yield return new RecordingFileTemplateVariable("<ci>", "チャプター通し番号", item => (item.Chapter?.ChapterIndex ?? 0).ToString());
        yield return new RecordingFileTemplateVariable("<t>", "テーブル名", item => item.Table?.TableName ?? "");
        yield return new RecordingFileTemplateVariable("<ti>", "テーブル通し番号", item => item.Table?.TableIndex.ToString() ?? "");
        yield return new RecordingFileTemplateVariable("<tcp>", "テーブルセル位置", item => item.TableCell?.TableCellPosition.ToExcelPosition() ?? "");
        yield return new RecordingFileTemplateVariable("<tch>", "テーブルセル横方向位置", item => item.TableCell?.TableCellX.ToString() ?? "");
        yield return new RecordingFileTemplateVariable("<tcv>", "テーブルセル縦方向位置", item => item.TableCell?.TableCellY.ToString() ?? "");
        // Date parts are taken directly from the unit's DateTime member, which already supplies
        // strings.
        yield return new RecordingFileTemplateVariable("<y>", "年", item => item.DateTime.Year);
        yield return new RecordingFileTemplateVariable("<M>", "月", item => item.DateTime.Month);
        yield return new RecordingFileTemplateVariable("<d>", "日", item => item.DateTime.Day);
        yield return new RecordingFileTemplateVariable("<h>", "時", item => item.DateTime.Hour);
        yield return new RecordingFileTemplateVariable("<m>", "分", item => item.DateTime.Minute);
        yield return new RecordingFileTemplateVariable("<s>", "秒", item => item.DateTime.Second);
        yield return new RecordingFileTemplateVariable("<dw>", "曜日", item => item.DateTime.DayOfWeek);
        yield return new RecordingFileTemplateVariable("<dwl>", "曜日", item => item.DateTime.DayOfWeekLong);
    }
}
