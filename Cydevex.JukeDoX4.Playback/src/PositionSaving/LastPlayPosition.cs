/*
 * Records where a playback run stopped and what it was asked to play (files, chapters, text
 * ranges, table cells), in a form that can be saved as JSON and later resumed. Create builds a
 * record from a PlayParameter and the PlaybackResult of a run. Load does the reverse: it resolves
 * the saved origins and hints against the current file list and returns a new PlayParameter and a
 * PlayPoint to resume from. Validate applies type-dependent rules in EnumerateValidation and logs
 * a warning for each failure. TypeName and ToDescription turn the saved state into Japanese
 * display text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.Json.Serialization;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;

using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Extensions.Collections;
using Cydevex.Extensions.Collections.Bidimensional;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Text;
using Cydevex.JukeDoX.FileList;
using Cydevex.JukeDoX4.Playback.LowLevel;
using Cydevex.SourceGenerators.Logging;

using ZLogger;

namespace Cydevex.JukeDoX4.Playback.PositionSaving;

[Logging("StaticLogger", "_logger")]
public sealed partial record LastPlayPosition(
    PlaybackType Type,
    DocumentOrigin? LastFile,
    ChapterHint? LastChapter,
    Index? LastTextIndex,
    Position2D? LastTableCell,
    IReadOnlyList<DocumentOrigin>? PlayFiles,
    IReadOnlyDictionary<DocumentOrigin, IReadOnlyList<ChapterHint>>? PlayChapters,
    IReadOnlyDictionary<ChapterHint, Range>? PlayTextRange,
    IReadOnlyDictionary<ChapterHint, IReadOnlyList<Position2D>>? PlayTableRange)
{
    /// <summary>
    /// Type is stored as its enum name rather than its number, so the saved JSON reads as the mode
    /// name.
    /// </summary>
    [JsonPropertyName("Type")]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public PlaybackType Type { get; init; } = Type;

    [JsonPropertyName("LastFile")]
    public DocumentOrigin? LastFile { get; init; } = LastFile;

    [JsonPropertyName("LastChapter")]
    public ChapterHint? LastChapter { get; init; } = LastChapter;

    [JsonPropertyName("LastTextIndex")]
    [JsonConverter(typeof(IndexJsonConverter))]
    public Index? LastTextIndex { get; init; } = LastTextIndex;

    [JsonPropertyName("LastTableCell")]
    public Position2D? LastTableCell { get; init; } = LastTableCell;

    [JsonPropertyName("PlayFiles")]
    public IReadOnlyList<DocumentOrigin>? PlayFiles { get; init; } = PlayFiles;

    /// <summary>
    /// Keyed by document origin; each list holds hints for the chapters chosen within that
    /// document.
    /// </summary>
    [JsonPropertyName("PlayChapters")]
    public IReadOnlyDictionary<DocumentOrigin, IReadOnlyList<ChapterHint>>? PlayChapters { get; init; } = PlayChapters;

    [JsonPropertyName("PlayTextRange")]
    public IReadOnlyDictionary<ChapterHint, Range>? PlayTextRange { get; init; } = PlayTextRange;

    [JsonPropertyName("PlayTableRange")]
    public IReadOnlyDictionary<ChapterHint, IReadOnlyList<Position2D>>? PlayTableRange { get; init; } = PlayTableRange;

    /// <summary>
    /// A display label for each playback type. Any value outside the enum falls to the last arm,
    /// which says the mode cannot be determined. JsonIgnore keeps this and the other derived
    /// strings out of the stored JSON.
    /// </summary>
    [JsonIgnore]
    public string TypeName =>
        Type switch
        {
            PlaybackType.Unknown => "再生モードが保存されていません。",
            PlaybackType.Auto => "再生",
            PlaybackType.FileListSingle => "選択したファイルを再生",
            PlaybackType.FileListFrom => "選択したファイルから連続再生",
            PlaybackType.FileListChecked => "チェックしたファイルを連続再生",
            PlaybackType.ChapterSelectorPlay => "選択した見出しから連続再生",
            PlaybackType.ChapterSelectorChecked => "チェックした見出しを連続再生",
            PlaybackType.TextEditorPlay => "編集中のテキストを再生",
            PlaybackType.TextEditorAfterCaret => "カーソル位置から再生",
            PlaybackType.TextEditorSelected => "選択範囲を再生",
            PlaybackType.TextEditorSelectedLoop => "選択範囲をループ再生",
            PlaybackType.TableSelectorPlay => "選択したテーブルから連続再生",
            PlaybackType.TableSelectorChecked => "チェックしたテーブルを連続再生",
            PlaybackType.TableEditorPlay => "編集中のテーブルを再生",
            PlaybackType.TableEditorPlayFromCell => "選択セルから再生",
            PlaybackType.TableEditorPlayCell => "選択セルを再生",
            PlaybackType.TableEditorPlaySelectedCell => "すべての選択セルを再生",
            _ => "再生モードが判定できません。",
        };

    [JsonIgnore]
    public string? FileName =>
        LastFile?.FileName;

    /// <summary>
    /// Returns null when no chapter is saved, but an empty string when a chapter exists and
    /// ToShortString gives null. Callers can tell the two cases apart, though both render as
    /// nothing inside an interpolated string.
    /// </summary>
    [JsonIgnore]
    public string? ChapterPositionName =>
        LastChapter is { } chapter
            ? chapter.ToShortString() ?? ""
            : null;

    /// <summary>
    /// Interpolation uses Index.ToString, so a from-end index shows with a caret. For example, 120
    /// gives "120文字目付近から" and ^3 gives "^3文字目付近から".
    /// </summary>
    [JsonIgnore]
    public string? TextPositionName =>
        LastTextIndex is null
            ? null
            : $"{LastTextIndex}文字目付近から";

    [JsonIgnore]
    public string? CellPositionName =>
        LastTableCell is Position2D p
            ? $"{p.ToDisplayString()}から"
            : null;

    /// <summary>
    /// The attributes tell nullable analysis that a true result means LastFile is not null. The
    /// final rule in EnumerateValidation enforces this for every type.
    /// </summary>
    [MemberNotNullWhen(true, nameof(Type))]
    [MemberNotNullWhen(true, nameof(LastFile))]
    public bool Validate()
    {
        return EnumerateValidation().IsEmpty();
    }

    public string ToDescription()
    {
        // Each arm starts with TypeName, then file, chapter and position. Null parts interpolate
        // as empty, leaving extra spaces. Text modes show TextPositionName and table modes show
        // CellPositionName. Auto and the file-list modes show the text position if present,
        // otherwise the cell. Bracketed lists show only the values of the first dictionary entry.
        // The loop arm joins the range's start and end descriptions with から and まで.
        return Type switch
        {
            PlaybackType.Unknown => TypeName,
            PlaybackType.Auto => $"{TypeName} {FileName} {ChapterPositionName} {TextPositionName ?? CellPositionName}",
            PlaybackType.FileListSingle => $"{TypeName} {FileName} {ChapterPositionName} {TextPositionName ?? CellPositionName}",
            PlaybackType.FileListFrom => $"{TypeName} {FileName} {ChapterPositionName} {TextPositionName ?? CellPositionName}",
            PlaybackType.FileListChecked => $"{TypeName} {FileName} {ChapterPositionName} {TextPositionName ?? CellPositionName} [{PlayFiles?.Select(x => x.FilePath).JoinString(", ")}]",
            PlaybackType.ChapterSelectorPlay => $"{TypeName} {FileName} {ChapterPositionName} {TextPositionName}",
            PlaybackType.ChapterSelectorChecked => $"{TypeName} {FileName} {ChapterPositionName} {TextPositionName} [{PlayChapters?.FirstOrDefault().Value.Select(x => x.ToShortString()).JoinString(", ")}]",
            PlaybackType.TableSelectorPlay => $"{TypeName} {FileName} {ChapterPositionName} {CellPositionName}",
            PlaybackType.TableSelectorChecked => $"{TypeName} {FileName} {ChapterPositionName} {CellPositionName} [{PlayChapters?.FirstOrDefault().Value.Select(x => x.ToShortString()).JoinString(", ")}]",
            PlaybackType.TextEditorPlay => $"{TypeName} {FileName} {ChapterPositionName} {TextPositionName}",
            PlaybackType.TextEditorAfterCaret => $"{TypeName} {FileName} {ChapterPositionName} {TextPositionName}",
            PlaybackType.TextEditorSelected => $"{TypeName} {FileName} {ChapterPositionName} {TextPositionName}",
            PlaybackType.TextEditorSelectedLoop => $"{TypeName} {FileName} {ChapterPositionName} {TextPositionName} [" +
                (PlayTextRange?.FirstOrDefault().Value is { } textRange
                    ? textRange.Start.GetDescription("文字目", "最後から") + "から" +
                    textRange.End.GetDescription("文字目", "最後から") + "まで"
                    : "") +
                " ]",
            PlaybackType.TableEditorPlay => $"{TypeName} {FileName} {ChapterPositionName} {CellPositionName}",
            PlaybackType.TableEditorPlayCell => $"{TypeName} {FileName} {ChapterPositionName} {CellPositionName}",
            PlaybackType.TableEditorPlayFromCell => $"{TypeName} {FileName} {ChapterPositionName} {CellPositionName}",
            PlaybackType.TableEditorPlaySelectedCell => $"{TypeName} {FileName} {ChapterPositionName} {CellPositionName} [{PlayTableRange?.FirstOrDefault().Value?.Select(x => x.ToDisplayString()).JoinString(", ")}]",
            _ => TypeName,
        };
    }

    /// <summary>
    /// Yields one message per broken rule and logs the same text as a warning, so one record can
    /// produce several messages. Rules run in a fixed order, with LastFile checked last. Unknown is
    /// a defined enum value, so it triggers only the first rule, while an undefined number triggers
    /// only the second.
    /// </summary>
    IEnumerable<string> EnumerateValidation()
    {
        if (Type == PlaybackType.Unknown) { _logger.OnWarning()?.ZLogWarning($"再生モードが設定されていません。"); yield return "再生モードが設定されていません。"; }
        if (!Enum.IsDefined(Type)) { _logger.OnWarning()?.ZLogWarning($"存在しない再生モードです。"); yield return "存在しない再生モードです。"; }


        if (Type == PlaybackType.FileListSingle)
        {
            // Both a null list and an empty list count as missing.
            if (PlayFiles is null || PlayFiles.Count == 0) { _logger.OnWarning()?.ZLogWarning($"再生するファイルが保存されていません。"); yield return "再生するファイルが保存されていません。"; }
        }

        if (Type == PlaybackType.FileListChecked)
        {
            if (PlayFiles is null || PlayFiles.Count <= 0) { _logger.OnWarning()?.ZLogWarning($"チェックしたファイルが保存されていません。"); yield return "チェックしたファイルが保存されていません。"; }
        }


        if (Type is PlaybackType.ChapterSelectorPlay or PlaybackType.ChapterSelectorChecked)
        {
            // The chapter must exist and be of text type; a saved table chapter fails as if
            // nothing were saved.
            if (LastChapter is null || LastChapter.Type != ChapterType.Text) { _logger.OnWarning()?.ZLogWarning($"最後に再生された見出しが保存されていません。"); yield return "最後に再生された見出しが保存されていません。"; }
        }

        if (Type == PlaybackType.ChapterSelectorChecked)
        {
            // Fails when the dictionary is null or empty, or when no hint across all documents'
            // lists combined is of text type. A single text hint anywhere is enough to pass.
            if (PlayChapters is null || PlayChapters.Count <= 0 || PlayChapters.Values.SelectMany(x => x).All(x => x.Type != ChapterType.Text)) { _logger.OnWarning()?.ZLogWarning($"チェックした見出しが保存されていません。"); yield return "チェックした見出しが保存されていません。"; }
        }

        if (Type is PlaybackType.TableSelectorPlay or PlaybackType.TableSelectorChecked)
        {
            // The table selector modes need a last chapter of table type; a text chapter fails.
            if (LastChapter is null || LastChapter.Type != ChapterType.Table) { _logger.OnWarning()?.ZLogWarning($"最後に再生したテーブルが保存されていません。"); yield return "最後に再生したテーブルが保存されていません。"; }
        }

        if (Type == PlaybackType.TableSelectorChecked)
        {
            // Same test as for checked chapters, but it needs at least one table-type hint.
            if (PlayChapters is null || PlayChapters.Count <= 0 || PlayChapters.Values.SelectMany(x => x).All(x => x.Type != ChapterType.Table)) { _logger.OnWarning()?.ZLogWarning($"チェックしたテーブルが保存されていません。"); yield return "チェックしたテーブルが保存されていません。"; }
        }


        // All four text editor modes need a text-type last chapter and a saved text index to
        // resume from.
        if (Type is PlaybackType.TextEditorPlay or PlaybackType.TextEditorAfterCaret or PlaybackType.TextEditorSelected or PlaybackType.TextEditorSelectedLoop)
        {
            if (LastChapter is null || LastChapter.Type != ChapterType.Text) { _logger.OnWarning()?.ZLogWarning($"最後に再生した見出しが保存されていません。"); yield return "最後に再生した見出しが保存されていません。"; }

            if (LastTextIndex is null) { _logger.OnWarning()?.ZLogWarning($"最後に再生したテキスト位置が保存されていません。"); yield return "最後に再生したテキスト位置が保存されていません。"; }
        }


        if (Type is PlaybackType.TextEditorSelected or PlaybackType.TextEditorSelectedLoop)
        {
            // Only null is checked; an empty range dictionary passes.
            if (PlayTextRange is null) { _logger.OnWarning()?.ZLogWarning($"テキスト読み上げ範囲が保存されていません。"); yield return "テキスト読み上げ範囲が保存されていません。"; }
        }


        // All four table editor modes need a table-type last chapter and a saved cell.
        if (Type is PlaybackType.TableEditorPlay or PlaybackType.TableEditorPlayCell or PlaybackType.TableEditorPlayFromCell or PlaybackType.TableEditorPlaySelectedCell)
        {
            if (LastChapter is null || LastChapter.Type != ChapterType.Table) { _logger.OnWarning()?.ZLogWarning($"最後に再生されたテーブルが保存されていません。"); yield return "最後に再生されたテーブルが保存されていません。"; }

            if (LastTableCell is null) { _logger.OnWarning()?.ZLogWarning($"最後に再生されたセル位置が保存されていません。"); yield return "最後に再生されたセル位置が保存されていません。"; }
        }

        if (Type is PlaybackType.TableEditorPlaySelectedCell)
        {
            // Only null is checked, so an empty dictionary passes.
            if (PlayTableRange is null) { _logger.OnWarning()?.ZLogWarning($"テーブル読み上げ範囲が保存されていません。"); yield return "テーブル読み上げ範囲が保存されていません。"; }
        }

        // Applies to every type, including Unknown.
        if (LastFile is null) { _logger.OnWarning()?.ZLogWarning($"最後に再生したファイルが保存されていません。"); yield return "最後に再生したファイルが保存されていません。"; }
    }

    /// <summary>
    /// The requested set comes from the parameter; the stop position comes from the result.
    /// </summary>
    public static LastPlayPosition Create(PlayParameter parameter, PlaybackResult playbackResult)
    {
        var type = parameter.Type;
        // Files are kept only as DocumentOrigin values, so the record holds no live list items and
        // Load must look them up again.
        var playFiles = parameter.Files?.Select(x => x.DocumentOrigin).ToArray();
        // The cast makes the value type match the IReadOnlyList<ChapterHint> the record expects;
        // chapters become hints keyed by their file's origin.
        var playChapters = parameter.Chapters?.ToDictionary(x => x.Key.DocumentOrigin, x => (IReadOnlyList<ChapterHint>)x.Value.Select((IChapterLike c) => c.ToHint()).ToReadOnlyList());
        // Text selections are stored as Range values keyed by chapter hint; Load rebuilds them
        // through LoadTextChapterRange.
        var playTextRange = parameter.Text?.ToDictionary(x => x.Key.ToHint(), x => x.Value.ToRange());
        var playTableRange = parameter.Table?.ToDictionary(x => x.Key.ToHint(), x => x.Value);
        // The last-position fields walk the nested results. A missing level past the first leaves
        // that field null instead of throwing.
        var lastFile = playbackResult.FileListResult.FileResult?.FileListItem?.DocumentOrigin;
        var lastChapter = playbackResult.FileListResult?.FileResult?.ChapterResult?.Chapter?.ToHint();
        // The text result's LastTextOffset becomes LastTextIndex.
        var lastTextPosition = playbackResult.FileListResult?.FileResult?.ChapterResult?.TextResult?.LastTextOffset;
        var lastTablePosition = playbackResult.FileListResult?.FileResult?.ChapterResult?.TableResult?.LastPlayCell;
        return new LastPlayPosition(
            type,
            lastFile,
            lastChapter,
            lastTextPosition,
            lastTablePosition,
            playFiles,
            playChapters,
            playTextRange,
            playTableRange);
    }

    /// <summary>
    /// Returns null when the last file is not in the list or its document cannot be obtained. Saved
    /// files, chapters and ranges that no longer resolve are dropped by NotNull, without failing
    /// the whole load.
    /// </summary>
    public (PlayParameter parameter, PlayPoint point)? Load(IReadOnlyList<FileListItem> fileListItems)
    {
        var type = Type;
        var files = PlayFiles?.GetFileListItems(fileListItems).ToArray();
        // Each LoadChapter call resolves one document's hints against the file list; unresolved
        // entries come back null and are filtered out.
        var chapters = PlayChapters?.Select(kv => kv.LoadChapter(fileListItems)).NotNull().ToDictionary(x => x.Key, x => x.Value);
        var text = PlayTextRange?.Select(kv => kv.LoadTextChapterRange(fileListItems)).NotNull().ToDictionary(x => x.Key, x => x.Value);
        var table = PlayTableRange?.Select(kv => kv.LoadTableChapterRange(fileListItems)).NotNull().ToDictionary(x => x.Key, x => x.Value);
        // The sixth argument is always null here.
        var para = new PlayParameter(type, files, chapters, text, table, null);

        var lastFile = LastFile?.GetFileListItem(fileListItems);
        var document = lastFile is not null ? lastFile.GetDocument() : null;
        // The parameter built above is discarded in this case, so nothing resumes without the last
        // document.
        if (document is null) return null;

        // The chapter is null when no hint was saved or it is not found in the document. The saved
        // text index and cell pass to PlayPoint unchanged.
        var chapter = LastChapter?.GetChapter(document);
        var point = new PlayPoint(lastFile, chapter, LastTextIndex, LastTableCell);
        return (para, point);
    }
}
