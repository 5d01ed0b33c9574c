/*
 * Turns saved playback-position records back into live objects. Each record names a document
 * origin or chapter hint, which is matched against the current file list by DocumentOrigin
 * equality, and the matched item's loaded document is used to look up chapters. Each loader
 * returns null when no item matches, the document is not loaded, or the chapter is missing or of
 * the wrong type, so callers can tell a stale record from a usable one. Exceptions while building
 * a text or table result are logged and also become null.
 */
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.JukeDoX.FileList;
using Cydevex.Extensions.Collections.Bidimensional;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Text;
using Cydevex.SourceGenerators.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Primitives;
using ZLogger;

namespace Cydevex.JukeDoX4.Playback.PositionSaving;

[Logging("StaticLogger", "_logger")]
public static partial class LastPlayPositionHelper
{
    /// <summary>
    /// Returns Data.Value as it is, without the null check the loaders below make.
    /// </summary>
    public static Cydevex.Documents.DataModel.IDocumentData GetDocument(this FileListItem fileListItem)
    {
        return fileListItem.Data.Value;
    }

    /// <summary>
    /// Origins with no matching item are dropped by OfType, so the result can be shorter than the
    /// input; input order is kept.
    /// </summary>
    public static IEnumerable<FileListItem> GetFileListItems(this IEnumerable<DocumentOrigin> document, IReadOnlyList<FileListItem> fileListItems)
        => document.Select(x => GetFileListItem(x, fileListItems)).OfType<FileListItem>();

    /// <summary>
    /// Linear search where the first equal origin wins; null when none matches.
    /// </summary>
    public static FileListItem? GetFileListItem(this DocumentOrigin document, IReadOnlyList<FileListItem> fileListItems)
        => fileListItems.FirstOrDefault(x => x.DocumentOrigin.Equals(document));

    public static KeyValuePair<FileListItem, IReadOnlyList<IChapterLike>>? LoadChapter(this KeyValuePair<DocumentOrigin, IReadOnlyList<ChapterHint>> keyValuePair, IReadOnlyList<FileListItem> fileListItems)
    {
        var fileListItem = GetFileListItem(keyValuePair.Key, fileListItems);
        if (fileListItem is null)
        {
            return null;
        }

        var document = fileListItem.Data.Value;
        if (document is null)
        {
            return null;
        }

        // Hints that resolve to null are filtered out, so the pair is still returned when the list
        // is empty.
        var chapter = keyValuePair.Value.Select(x => x.GetChapter(document)).OfType<IChapterLike>().ToReadOnlyList();

        return new KeyValuePair<FileListItem, IReadOnlyList<IChapterLike>>(fileListItem, chapter);
    }

    public static KeyValuePair<TextChapter, StringSegment>? LoadTextChapterRange(this KeyValuePair<ChapterHint, Range> chapterRangeSource, IReadOnlyList<FileListItem> fileListItems)
    {
        var fileListItem = GetFileListItem(chapterRangeSource.Key.File, fileListItems);
        if (fileListItem is null)
        {
            return null;
        }

        var document = fileListItem.Data.Value;
        if (document is null)
        {
            return null;
        }

        if (chapterRangeSource.Key.GetChapter(document) is not TextChapter textChapter)
        {
            return null;
        }

        try
        {
            // The try covers reading ChapterContent and slicing it by the stored range; any
            // exception there is logged and gives null.
            return new KeyValuePair<TextChapter, StringSegment>(textChapter, textChapter.ChapterContent.Value.Slice(chapterRangeSource.Value));
        }
        catch (Exception e)
        {
            StaticLogger.OnError()?.ZLogError(e, $"テキスト見出し履歴の展開に失敗しました。");
            return null;
        }
    }

    public static KeyValuePair<TableChapter, IReadOnlyList<Position2D>>? LoadTableChapterRange(this KeyValuePair<ChapterHint, IReadOnlyList<Position2D>> keyValuePair, IReadOnlyList<FileListItem> fileListItems)
    {
        var fileListItem = GetFileListItem(keyValuePair.Key.File, fileListItems);
        if (fileListItem is null)
        {
            return null;
        }

        var document = fileListItem.Data.Value;
        if (document is null)
        {
            return null;
        }

        if (keyValuePair.Key.GetChapter(document) is not TableChapter textChapter)
        {
            return null;
        }

        try
        {
            // The stored positions are passed through as they are, not checked against the table's
            // size.
            return new KeyValuePair<TableChapter, IReadOnlyList<Position2D>>(textChapter, keyValuePair.Value);
        }
        catch (Exception e)
        {
            StaticLogger.OnError()?.ZLogError(e, $"テーブル見出し履歴の展開に失敗しました。");
            return null;
        }
    }
}
