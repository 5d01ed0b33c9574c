/*
 * Tests the playback service against a PlaybackHost. A book built by OpenBook is read chapter by
 * chapter, and the place where it was stopped lands in the position history and its file. The
 * latest-history label follows new saves, chapter hints survive JSON as dictionary keys (also in
 * the older form), and a selected-cell history with no ranges is still described. An Excel table
 * is read cell by cell. Playback runs in the background, so tests wait on the editor's notes and
 * on the lock process service's running flag rather than on the commands.
 */
using System.Text.Json;
using ClosedXML.Excel;
using Prism.Ioc;
using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Documents.Docx;
using Cydevex.Extensions.Collections.Bidimensional;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Processing;
using Cydevex.JukeDoX.FileList;
using Cydevex.JukeDoX.Playback;
using Cydevex.JukeDoX4.Authentication.Types;
using Cydevex.JukeDoX4.Playback;
using Cydevex.JukeDoX4.Playback.LowLevel;
using Cydevex.JukeDoX4.Playback.PositionSaving;
using Cydevex.JukeDoX4.Playback.Setting;
using JukeDoX4.Tests.FileList;

namespace JukeDoX4.Tests.Playback;

/// <summary>
/// Reading aloud through the playback service, as the menus and the toolbar start it.
/// </summary>
public sealed class PlaybackTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("jukedox4-play-").FullName;

    public void Dispose()
    {
        // A temp folder that cannot be deleted yet is left behind rather than failing the test.
        try { Directory.Delete(_dir, true); } catch (IOException) { }
    }

    /// <summary>
    /// An outline book of three chapters; the last is long enough to be stopped while it is read.
    /// </summary>
    internal static async Task<FileListItem> OpenBook(PlaybackHost host, string folder)
    {
        // The book is written as a real .docx and then opened through the file list, so playback
        // sees it as a loaded file list item.
        var docx = Path.Combine(folder, "book.docx");
        using (var outline = new OutlineDocumentData(new DocumentOrigin(docx),
                   [
                       new TextChapterSource("一章の本文。", 1, "一章"),
                       new TextChapterSource("二章の本文。", 1, "二章"),
                       new TextChapterSource(string.Concat(Enumerable.Repeat("三章の長い本文です。", 5)), 1, "三章"),
                   ], [], [], null))
            await new DocxOutlineDocumentDataContentSerializer().Serialize(docx, outline, CancellationToken.None);

        var item = Assert.Single(await host.Files.Factory.OpenFromPathAsync([docx], CancellationToken.None));
        // The wait ends once the item's data has been loaded as an outline document.
        await FileListHost.WaitUntil(() => item.Data.Value is OutlineDocumentData);
        return item;
    }

    [Fact]
    public async Task A_book_is_read_chapter_by_chapter_and_where_it_was_stopped_is_kept_in_the_history()
    {
        using var host = new PlaybackHost(_dir, Grade.Free with { FunctionVoiceFinespeech = true });
        var item = await OpenBook(host, _dir);
        var options = host.Container.Resolve<PlaybackOptionOwner>();
        options.PlayTextByChapter = true;
        var playback = host.Container.Resolve<PlaybackService>();
        // The book opens with an empty chapter before the first heading, which has nothing to read.
        var chapters = ((OutlineDocumentData)item.Data.Value!).Chapters.Where(x => x.ChapterContent.Value.Trim().Length > 0).ToArray();

        host.Container.Resolve<IPlayService>().PlaySpecifiedFile.Execute(item);
        // Stopping only after the last chapter has been selected means every chapter has been
        // reached.
        await FileListHost.WaitUntil(() => host.Editor.Selected.Contains(chapters[^1]));
        playback.Stop();
        // The wait lasts until the lock process service's running flag drops, so the checks below
        // see the state after the stop.
        await FileListHost.WaitUntil(() => !host.Container.Resolve<ILockProcessService>().IsRunning.Value);

        // The editor was moved to each chapter in turn as it was read.
        Assert.Equal(chapters.Cast<IChapterLike>(), host.Editor.Selected.Distinct());

        // The history holds a single entry, for the one playback run of this test, of type
        // FileListSingle and pointing at the last chapter.
        var history = Assert.Single(host.Container.Resolve<LastPositionSaveService>().SaveModel);
        Assert.Equal(PlaybackType.FileListSingle, history.Type);
        Assert.Equal(item.DocumentOrigin, history.LastFile);
        Assert.Equal(ChapterType.Text, history.LastChapter?.Type);
        Assert.Equal(chapters[^1].Name.Value, history.LastChapter?.Name);
        // The history is also written to the file set as HistoryFile in PlaybackHost.
        Assert.Contains(chapters[^1].Name.Value, File.ReadAllText(options.HistoryFile.Path));
    }

    [Fact]
    public void The_latest_history_label_follows_each_new_save()
    {
        using var host = new PlaybackHost(_dir, Grade.Free with { FunctionVoiceFinespeech = true });
        var saved = host.Container.Resolve<LastPositionSaveService>().SaveModel;
        var latest = host.Container.Resolve<CompositePlaybackService>().PlayLatestHistory.State;

        foreach (var type in new[] { PlaybackType.FileListSingle, PlaybackType.TextEditorPlay })
        {
            var position = new LastPlayPosition(type, null, null, null, null, null, null, null, null);
            // Each save goes in at index 0, and the label must change to that entry's description
            // at once, with no wait.
            saved.Insert(0, position);
            Assert.Equal(position.ToDescription(), latest.Value);
        }
    }

    [Fact]
    public void A_chapter_whose_heading_has_a_bar_is_read_back_from_the_history_as_saved()
    {
        // The heading text contains a bar, and the dictionary key written to JSON must carry it
        // without splitting it.
        var hint = new ChapterHint(ChapterType.Text, new DocumentOrigin(Path.Combine(_dir, "book.zip"), "中.docx"), "一章|100%", 2);
        var json = JsonSerializer.Serialize(new Dictionary<ChapterHint, int> { [hint] = 1 });
        Assert.Equal(hint, Assert.Single(JsonSerializer.Deserialize<Dictionary<ChapterHint, int>>(json)!).Key);

        // A key saved in the earlier form, with no bar inside its fields, reads as before.
        var saved = Assert.Single(JsonSerializer.Deserialize<Dictionary<ChapterHint, int>>("""{"Text|0|2|一章 100%|C:\\本\\book.zip|中.docx":1}""")!).Key;
        Assert.Equal(new ChapterHint(ChapterType.Text, new DocumentOrigin(@"C:\本\book.zip", "中.docx"), "一章 100%", 2), saved);
    }

    [Fact]
    public void A_selected_cell_history_with_no_saved_ranges_is_still_described()
    {
        // Every field but the last is null, and the ranges dictionary is empty rather than null.
        var position = new LastPlayPosition(PlaybackType.TableEditorPlaySelectedCell, null, null, null, null, null, null, null, new Dictionary<ChapterHint, IReadOnlyList<Position2D>>());
        Assert.StartsWith("すべての選択セルを再生", position.ToDescription());
    }

    [Fact]
    public async Task A_table_is_read_cell_by_cell_in_rows()
    {
        using var host = new PlaybackHost(_dir, Grade.Free with { FunctionVoiceFinespeech = true });
        var xlsx = Path.Combine(_dir, "table.xlsx");
        using (var workbook = new XLWorkbook())
        {
            var sheet = workbook.Worksheets.Add("表1");
            sheet.Cell(1, 1).Value = "りんご";
            sheet.Cell(1, 2).Value = "みかん";
            sheet.Cell(2, 1).Value = "ぶどう";
            sheet.Cell(2, 2).Value = "もも";
            workbook.SaveAs(xlsx);
        }

        var item = Assert.Single(await host.Files.Factory.OpenFromPathAsync([xlsx], CancellationToken.None));
        await FileListHost.WaitUntil(() => item.Data.Value is MultiTableDocumentData);
        var table = Assert.Single(((MultiTableDocumentData)item.Data.Value!).TableChapters);

        host.Container.Resolve<CompositePlaybackService>().PlayTablesFromSpecifiedTable.Execute(table);
        // The test first waits for a highlight, because the running flag is also false before
        // playback starts, so waiting on the flag alone could pass at once.
        await FileListHost.WaitUntil(() => host.Editor.HighlightedCells.Count > 0);
        await FileListHost.WaitUntil(() => !host.Container.Resolve<ILockProcessService>().IsRunning.Value);

        // Cells are read row by row: (0,0), (0,1), then (1,0), (1,1), that is りんご, みかん, ぶどう, もも.
        Assert.Equal(new Position2D[] { new(0, 0), new(0, 1), new(1, 0), new(1, 1) }, host.Editor.HighlightedCells);
    }
}
