/*
 * Drives the document list end to end through FileListHost: files on disk are opened by the
 * registered loaders, edited and saved as copies or in place, reloaded, kept in the recent list
 * and in the saved list, and read back by a second host on the same folder, which acts as a later
 * run of the program. Each test instance works in its own folder under the temp path and removes
 * it on Dispose. Work that the list starts without awaiting it is waited for through WaitUntil,
 * which polls every 50 milliseconds for up to 200 rounds.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Documents.DataModel.Ruby;
using Cydevex.Documents.Docx;
using Cydevex.Documents.Xlsx;
using Cydevex.Documents.xdoc2txt;
using Cydevex.Extensions.Collections.Table;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Languages;
using Cydevex.JukeDoX.FileList;
using Cydevex.JukeDoX.FileList.MRU;
using Cydevex.JukeDoX4.Documents.FileList;
using Prism.Ioc;

namespace JukeDoX4.Tests.FileList;

public sealed class FileListTests : IDisposable
{
    /// <summary>
    /// The GUID in "N" format is 32 hex digits without hyphens, so separate test instances get
    /// separate folders.
    /// </summary>
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "jukedox4-filelist-" + Guid.NewGuid().ToString("N"));

    public FileListTests() => Directory.CreateDirectory(_dir);

    public void Dispose()
    {
        // An IOException during cleanup is ignored, so a file that is still open does not fail an
        // otherwise passing test.
        try { Directory.Delete(_dir, true); } catch (IOException) { }
    }

    [Fact]
    public async Task Files_of_each_format_open_into_the_list_through_the_registered_loaders()
    {
        var txt = Write("memo.txt", "plain text");
        var html = Write("page.html", "<html><head><style>p{}</style></head><body><p>Tom &amp; Jerry</p></body></html>");
        // A plain-text mail with CRLF line ends, whose body follows the blank line after the
        // headers.
        var eml = Write("mail.eml", "From: a@example.com\r\nSubject: Hello\r\nContent-Type: text/plain\r\n\r\nBody text.\r\n");
        var docx = Path.Combine(_dir, "book.docx");
        // The docx and xlsx files are written with the library serializers, and their data objects
        // are disposed before the list opens the files.
        using (var outline = new OutlineDocumentData(new DocumentOrigin(docx), [new TextChapterSource("First chapter.", 1, "One")], [], [], null))
            await new DocxOutlineDocumentDataContentSerializer().Serialize(docx, outline, CancellationToken.None);
        var xlsx = Path.Combine(_dir, "sheet.xlsx");
        using (var tables = new MultiTableDocumentData(new DocumentOrigin(xlsx), [Table("Sheet1", "a", "b")], [], []))
            await new XlsxMultiTableDocumentDataSerializer().Serialize(xlsx, tables, CancellationToken.None);
        // The DAISY book is opened by passing its folder; ncc.html links through a.smil to the
        // paragraph in content.html.
        var daisy = Directory.CreateDirectory(Path.Combine(_dir, "daisy")).FullName;
        Write("daisy/ncc.html", """
            <?xml version="1.0" encoding="utf-8"?>
            <html xmlns="http://www.w3.org/1999/xhtml"><head><title>Book</title><meta name="dc:title" content="Book"/></head>
            <body><h1 id="n1"><a href="a.smil#x1">Chapter One</a></h1></body></html>
            """);
        Write("daisy/a.smil", """
            <?xml version="1.0" encoding="utf-8"?>
            <smil><head/><body><seq><par id="p1"><text id="x1" src="content.html#t1"/></par></seq></body></smil>
            """);
        Write("daisy/content.html", """<html xmlns="http://www.w3.org/1999/xhtml"><body><p id="t1">Daisy text.</p></body></html>""");
        var host = new FileListHost(_dir);

        // All six paths are opened in one call, and the list keeps the order in which they were
        // passed.
        await host.Factory.OpenFromPathAsync([txt, html, eml, docx, xlsx, daisy], CancellationToken.None);

        // The DAISY folder appears in the list under the name of its ncc.html.
        Assert.Equal(["memo.txt", "page.html", "mail.eml", "book.docx", "sheet.xlsx", "ncc.html"], host.List.Select(x => x.DocumentOrigin.FileName));
        var data = host.List.Select(x => x.Data.Value).ToArray();
        Assert.Equal("plain text", Assert.IsType<PlainTextDocumentData>(data[0]).Content.Value);
        // The HTML loader must decode the entity and drop the style block, leaving only the body
        // text.
        Assert.Equal("Tom & Jerry", Assert.IsType<PlainTextDocumentData>(data[1]).Content.Value);
        Assert.Contains("Body text.", Assert.IsType<OutlineDocumentData>(data[2]).All.Value);
        Assert.Equal("First chapter.", Assert.IsType<OutlineDocumentData>(data[3]).All.Value.Trim());
        // Rows[0][1] is the second cell of the first row, which Table filled with "b".
        Assert.Equal("b", Assert.IsType<MultiTableDocumentData>(data[4]).TableChapters[0].Table.Rows[0][1].TextValue);
        Assert.Equal("Daisy text.", Assert.IsType<OutlineDocumentData>(data[5]).All.Value.Trim());
    }

    [Fact]
    public async Task An_epub_book_opens_as_one_item_read_by_its_chapters()
    {
        var epub = Path.Combine(_dir, "book.epub");
        // Writes a minimal EPUB archive: the mimetype entry, a container pointing to content.opf,
        // a manifest with one chapter, and a table of contents.
        using (var zip = System.IO.Compression.ZipFile.Open(epub, System.IO.Compression.ZipArchiveMode.Create))
            foreach (var (entry, content) in new[]
            {
                ("mimetype", "application/epub+zip"),
                ("META-INF/container.xml", """<container version="1.0" xmlns="urn:oasis:names:tc:opendocument:xmlns:container"><rootfiles><rootfile full-path="content.opf" media-type="application/oebps-package+xml"/></rootfiles></container>"""),
                ("content.opf", """<package xmlns="http://www.idpf.org/2007/opf" version="2.0"><metadata xmlns:dc="http://purl.org/dc/elements/1.1/"><dc:title>Book</dc:title></metadata><manifest><item id="ncx" href="toc.ncx" media-type="application/x-dtbncx+xml"/><item id="c1" href="c1.xhtml" media-type="application/xhtml+xml"/></manifest><spine toc="ncx"><itemref idref="c1"/></spine></package>"""),
                ("toc.ncx", """<ncx xmlns="http://www.daisy.org/z3986/2005/ncx/" version="2005-1"><head/><docTitle><text>Book</text></docTitle><navMap><navPoint id="n1" playOrder="1"><navLabel><text>One</text></navLabel><content src="c1.xhtml#h1"/></navPoint></navMap></ncx>"""),
                ("c1.xhtml", """<html xmlns="http://www.w3.org/1999/xhtml"><body><h1 id="h1">One</h1><p>Epub text.</p></body></html>"""),
            })
                using (var writer = new StreamWriter(zip.CreateEntry(entry).Open())) writer.Write(content);

        var items = await new FileListHost(_dir).Factory.OpenFromPathAsync([epub], CancellationToken.None);

        Assert.Contains("Epub text.", Assert.IsType<OutlineDocumentData>(Assert.Single(items).Data.Value).All.Value);
    }

    [Fact]
    public async Task The_loader_with_the_highest_priority_reads_a_file_several_loaders_accept()
    {
        // The mail here has no Content-Type header, and both hosts read this same file.
        var eml = Write("mail.eml", "From: a@example.com\r\nSubject: Hello\r\n\r\nBody text.\r\n");

        // Each host gets its own folder, so their settings files and lists stay apart.
        var normal = await new FileListHost(Path.Combine(_dir, "normal"), XDoc2TxtMode.Normal).Factory.OpenFromPathAsync([eml], CancellationToken.None);
        var prefer = await new FileListHost(Path.Combine(_dir, "prefer"), XDoc2TxtMode.Prefer).Factory.OpenFromPathAsync([eml], CancellationToken.None);

        // The mail loader outranks xdoc2txt used when nothing else reads the file; xdoc2txt
        // preferred outranks the mail loader and gives the message as it stands.
        Assert.IsType<OutlineDocumentData>(Assert.Single(normal).Data.Value);
        Assert.StartsWith("From: a@example.com", Assert.IsType<PlainTextDocumentData>(Assert.Single(prefer).Data.Value).Content.Value);
    }

    [Fact]
    public async Task An_edited_document_is_saved_as_a_copy_which_the_next_run_opens_instead_of_the_original()
    {
        var txt = Write("memo.txt", "original");
        var host = new FileListHost(_dir);
        var item = Assert.Single(await host.Factory.OpenFromPathAsync([txt], CancellationToken.None));
        var data = Assert.IsType<PlainTextDocumentData>(item.Data.Value);

        // Changing the content is enough to set NeedSave.
        data.Content.Value = "edited";
        Assert.True(item.NeedSave.Value);
        // With overwriting off, the save asks UserAnswers for a file name, which places the copy
        // under the saved folder and leaves memo.txt unchanged.
        await item.SaveAsync(CancellationToken.None);

        var copy = Path.Combine(host.Answers.SaveFolder, "memo.txt");
        Assert.Equal(["memo.txt"], host.Answers.AskedFileNames);
        Assert.Equal("edited", File.ReadAllText(copy));
        Assert.Equal("original", File.ReadAllText(txt));
        Assert.Equal(copy, item.SavePath.Value?.FullPath);
        Assert.False(item.OverWriting.Value);
        Assert.False(item.NeedSave.Value);

        // The JSON object is the entry's form in the saved list, from which a later run restores
        // it.
        var saved = (JsonObject)item.ToJsonObject(new JsonSerializerOptions(), false);
        // The second host must restore the entry from its saved copy, so it reads "edited" and not
        // the original text.
        var restored = await new FileListHost(_dir).Factory.OpenSavedAsync(item.DocumentOrigin, saved, CancellationToken.None);
        Assert.Equal("edited", Assert.IsType<PlainTextDocumentData>(restored.Data.Value).Content.Value);
    }

    [Fact]
    public async Task A_text_file_that_may_be_overwritten_is_saved_onto_itself_without_asking()
    {
        var txt = Write("memo.txt", "original");
        // With AllowOverWrite set, a text file is its own save target from the moment it opens.
        var host = new FileListHost(_dir, allowOverWrite: true);
        var item = Assert.Single(await host.Factory.OpenFromPathAsync([txt], CancellationToken.None));

        Assert.True(item.OverWriting.Value);
        Assert.IsType<PlainTextDocumentData>(item.Data.Value).Content.Value = "edited";
        await item.SaveAsync(CancellationToken.None);

        Assert.Equal("edited", File.ReadAllText(txt));
        // No file name was asked for, because the save went straight back onto memo.txt.
        Assert.Empty(host.Answers.AskedFileNames);
    }

    [Fact]
    public async Task Reloading_keeps_the_edited_copy_as_its_own_entry_and_reads_the_original_again()
    {
        var txt = Write("memo.txt", "original");
        var host = new FileListHost(_dir);
        var item = Assert.Single(await host.Factory.OpenFromPathAsync([txt], CancellationToken.None));
        var edited = Assert.IsType<PlainTextDocumentData>(item.Data.Value);
        edited.Content.Value = "edited";
        await item.SaveAsync(CancellationToken.None);
        // SaveAndReload makes the reload keep the edited copy as an entry of its own before the
        // original is read again.
        host.Answers.ReloadChoice = ReloadOption.SaveAndReload;

        // Reload is not awaited, so the test polls until the list holds two entries, the copy has
        // data, and the item's data has been replaced by a new object.
        item.Reload();
        await FileListHost.WaitUntil(() => host.List.Count == 2 && host.List[1].Data.Value is not null && item.Data.Value != edited);

        Assert.Equal("original", Assert.IsType<PlainTextDocumentData>(item.Data.Value).Content.Value);
        var copy = host.List[1];
        // The second entry is the saved copy, opened from the saved folder with its edited text.
        Assert.Equal(Path.Combine(host.Answers.SaveFolder, "memo.txt"), copy.DocumentOrigin.FilePath);
        Assert.Equal("edited", Assert.IsType<PlainTextDocumentData>(copy.Data.Value).Content.Value);
    }

    [Fact]
    public async Task Recently_used_files_are_kept_newest_first_up_to_the_capacity_and_saved_for_the_next_run()
    {
        var (a, b, c) = (Write("a.txt", "a"), Write("b.txt", "b"), Write("c.txt", "c"));
        // With a capacity of 2, opening three files must push the oldest out.
        var host = new FileListHost(_dir, recentCapacity: 2);
        var recent = host.Container.Resolve<MostRecentlyUsed>();
        foreach (var path in new[] { a, b, c })
            await host.Factory.OpenFromPathAsync([path], CancellationToken.None);

        // Opening a, b and c in that order leaves [c, b]: the newest comes first and a is dropped.
        Assert.Equal([new DocumentOrigin(c), new DocumentOrigin(b)], recent);
        // Save writes to the recent-list path in FileListHost's options, which the next host on
        // the same folder reads.
        recent.Save();

        var next = new FileListHost(_dir, recentCapacity: 2);
        var loaded = next.Container.Resolve<MostRecentlyUsed>();
        await loaded.LoadAsync(CancellationToken.None);
        Assert.Equal([new DocumentOrigin(c), new DocumentOrigin(b)], loaded);
        // The first recent entry is c, so reopening it must give the text "c".
        var reopened = await next.Factory.OpenUsedAsync(loaded.First(), CancellationToken.None);
        Assert.Equal("c", Assert.IsType<PlainTextDocumentData>(reopened.Data.Value).Content.Value);
    }

    [Fact]
    public async Task A_recent_list_with_no_capacity_does_not_stop_files_from_opening()
    {
        var (a, b) = (Write("a.txt", "a"), Write("b.txt", "b"));
        var host = new FileListHost(_dir, recentCapacity: 0);
        var recent = host.Container.Resolve<MostRecentlyUsed>();

        // The opens run on a separate task, so that a hang shows up as the timeout below instead
        // of blocking the test.
        var open = Task.Run(async () =>
        {
            await host.Factory.OpenFromPathAsync([a], CancellationToken.None);
            await host.Factory.OpenFromPathAsync([b], CancellationToken.None);
        });

        // WhenAny returns the open task only if both opens finished within the 10 seconds.
        Assert.Same(open, await Task.WhenAny(open, Task.Delay(TimeSpan.FromSeconds(10))));
        // Even with a capacity of 0 the list is expected to hold the newest entry, b.
        Assert.Equal([new DocumentOrigin(b)], recent);
    }

    [Fact]
    public async Task The_open_list_is_saved_on_exit_and_opened_again_in_order_with_its_selection_and_languages()
    {
        var (a, b) = (Write("a.txt", "a"), Write("b.txt", "b"));
        var host = new FileListHost(_dir);
        var items = await host.Factory.OpenFromPathAsync([a, b], CancellationToken.None);
        // The language and the selection are set on the second item so that both can be checked
        // after a reload.
        items[1].Language.Value = KnownLanguageTags.English;
        host.Container.Resolve<FileListSelector>().Select(items[1]);

        host.Container.Resolve<IFileListSaveService>().Save();
        var next = new FileListHost(_dir);
        // The second host fills its list from the file that the first host's save service wrote.
        await next.Container.Resolve<IFileListLoadService>().LoadAsync(CancellationToken.None);

        Assert.Equal([new DocumentOrigin(a), new DocumentOrigin(b)], next.List.Select(x => x.DocumentOrigin));
        // The selection must point to the restored second item itself, not to an equal copy.
        Assert.Same(next.List[1], next.Container.Resolve<FileListSelector>().Selected.Value);
        Assert.Equal(KnownLanguageTags.English, next.List[1].Language.Value);
        Assert.Equal("b", Assert.IsType<PlainTextDocumentData>(next.List[1].Data.Value).Content.Value);
    }

    [Fact]
    public async Task A_new_text_document_is_written_where_the_user_chooses_and_opened_as_its_own_save_target()
    {
        var host = new FileListHost(_dir);

        // ".txt" picks the format and "memo" the file name, so UserAnswers returns saved/memo.txt
        // as the place to write it.
        var item = await host.Factory.OpenFromContentAsync(".txt", "memo", "本文", CancellationToken.None);

        var path = Path.Combine(host.Answers.SaveFolder, "memo.txt");
        Assert.Equal(["memo.txt"], host.Answers.AskedFileNames);
        Assert.Equal("本文", File.ReadAllText(path));
        Assert.Same(item, Assert.Single(host.List));
        Assert.Equal("本文", Assert.IsType<PlainTextDocumentData>(item!.Data.Value).Content.Value);
        // The new file becomes its own save target, so later saves overwrite it without asking.
        Assert.True(item.OverWriting.Value);
    }

    [Fact]
    public async Task A_csv_from_the_clipboard_and_a_csv_file_open_as_tables()
    {
        var host = new FileListHost(_dir);
        var csv = Write("list.csv", "名前,読み\n東京,とうきょう\n");

        // The pasted text is opened as a CSV document from content, before the file on disk.
        var pasted = await host.Factory.OpenFromContentAsync(".csv", "表", "a,b\nc,d\n", CancellationToken.None);
        await host.Factory.OpenFromPathAsync([csv], CancellationToken.None);

        // Rows[1][1] is the second cell of the second row, "d" in "a,b\nc,d".
        Assert.Equal("d", Assert.IsType<SingleTableDocumentData>(pasted!.Data.Value).Table.Rows[1][1].TextValue);
        // The file opened second, so it is List[1], and its second row holds the reading column of
        // the data line.
        Assert.Equal("とうきょう", Assert.IsType<SingleTableDocumentData>(host.List[1].Data.Value).Table.Rows[1][1].TextValue);
    }

    [Fact]
    public async Task An_edited_copy_keeps_the_kind_of_its_document()
    {
        // The serializer picks the file extension of an edited copy by the kind of document.
        var serializer = new ModifiedFileSerializer();
        var table = Table("t", "x", "y");
        using var text = new PlainTextDocumentData(new DocumentOrigin("/books/a.txt"), "text");
        using var outline = new OutlineDocumentData(new DocumentOrigin("/books/b.pdf"), [new TextChapterSource("outline", 1, "One")], [], [], null);
        using var tables = new MultiTableDocumentData(new DocumentOrigin("/books/c.xlsx"), [Table("Sheet1", "p", "q")], [], []);
        using var single = new SingleTableDocumentData(new DocumentOrigin("/books/d.csv"), table, false);

        // Plain text maps to .txt, an outline to .docx even when it came from a PDF, multiple
        // tables to .xlsx, and a single table to .csv.
        Assert.Equal([".txt", ".docx", ".xlsx", ".csv"], new IDocumentData[] { text, outline, tables, single }.Select(serializer.GetSerializeExtension));
        Assert.Equal("text", Assert.IsType<PlainTextDocumentData>(await RoundTrip(text)).Content.Value);
        Assert.Equal("outline", Assert.IsType<OutlineDocumentData>(await RoundTrip(outline)).All.Value.Trim());
        Assert.Equal("q", Assert.IsType<MultiTableDocumentData>(await RoundTrip(tables)).TableChapters[0].Table.Rows[0][1].TextValue);
        Assert.Equal("y", Assert.IsType<SingleTableDocumentData>(await RoundTrip(single)).Table.Rows[0][1].TextValue);

        // Writes the document into the test folder under the extension chosen for it, then reads
        // it back with the original origin.
        async Task<IDocumentData?> RoundTrip(IDocumentData document)
        {
            var path = Path.Combine(_dir, "copy" + serializer.GetSerializeExtension(document));
            await serializer.Serialize(path, document, CancellationToken.None);
            return await serializer.Deserialize(document.DocumentOrigin, path, CancellationToken.None);
        }
    }

    private string Write(string name, string content)
    {
        var path = Path.Combine(_dir, name);
        File.WriteAllText(path, content);
        return path;
    }

    /// <summary>
    /// Builds a one-row table whose cells hold the given strings, sized before the cells are
    /// written.
    /// </summary>
    private static ObservableTable Table(string name, params string[] cells)
    {
        var table = new ObservableTable(name);
        table.EnsureSize(1, cells.Length);
        for (var i = 0; i < cells.Length; i++) table.Rows[0][i].TextValue = cells[i];
        return table;
    }

    [Fact]
    public async Task The_saved_selection_stays_selected_when_later_entries_open_after_it()
    {
        // Creates four files, each holding its base name as its content.
        var paths = new[] { "a.txt", "b.txt", "c.txt", "d.txt" }.Select(x => Path.Combine(_dir, x)).ToArray();
        foreach (var path in paths) File.WriteAllText(path, Path.GetFileNameWithoutExtension(path));
        var host = new FileListHost(_dir);
        var items = await host.Factory.OpenFromPathAsync(paths, CancellationToken.None);
        // Selecting the second item means that two entries open after it when the list is loaded.
        host.Container.Resolve<FileListSelector>().Select(items[1]);
        host.Container.Resolve<IFileListSaveService>().Save();

        var next = new FileListHost(_dir);
        await next.Container.Resolve<IFileListLoadService>().LoadAsync(CancellationToken.None);

        Assert.Equal(4, next.List.Count);
        // The selection is compared by origin, since the items of the next host are new objects.
        Assert.Equal(new DocumentOrigin(paths[1]), next.Container.Resolve<FileListSelector>().Selected.Value?.DocumentOrigin);
    }

    [Fact]
    public async Task A_recent_file_chosen_on_the_file_list_opens_again()
    {
        var (a, b) = (Path.Combine(_dir, "a.txt"), Path.Combine(_dir, "b.txt"));
        File.WriteAllText(a, "a");
        File.WriteAllText(b, "b");
        var host = new FileListHost(_dir);
        var recent = host.Container.Resolve<MostRecentlyUsed>();
        await host.Factory.OpenFromPathAsync([a], CancellationToken.None);
        await host.Factory.OpenFromPathAsync([b], CancellationToken.None);
        // The saved recent list holds [b, a], newest first.
        recent.Save();

        var next = new FileListHost(_dir);
        await next.Container.Resolve<MostRecentlyUsed>().LoadAsync(CancellationToken.None);
        var viewModel = next.Container.Resolve<FileListViewModel>();
        // RecentFiles[1] is a, because b was opened last.
        viewModel.OpenRecentFile.Execute(viewModel.RecentFiles[1]);

        // The command does not await the open, so the test polls until a's data has loaded.
        await FileListHost.WaitUntil(() => next.List.Count == 1 && next.List[0].Data.Value is not null);
        Assert.Equal("a", Assert.IsType<PlainTextDocumentData>(next.List[0].Data.Value).Content.Value);
        // The recent list follows the open on another thread, so it is read once it has settled.
        await FileListHost.WaitUntil(() => viewModel.RecentFiles.Count == 2 && viewModel.RecentFiles[0] == new DocumentOrigin(a));
        // Reopening a moves it to the front, giving [a, b].
        Assert.Equal([new DocumentOrigin(a), new DocumentOrigin(b)], viewModel.RecentFiles.ToArray());
    }

    [Fact]
    public async Task Any_and_all_selected_follow_the_removal_of_items()
    {
        var host = new FileListHost(_dir);
        var items = await host.Factory.OpenFromPathAsync([Write("a.txt", "a"), Write("b.txt", "b")], CancellationToken.None);
        items[0].Selected.Value = true;
        items[1].Selected.Value = false;

        // Removing the unselected b leaves only the selected a, so AllSelected turns true.
        host.List.TryRemove(items[1]);
        Assert.True(host.List.AllSelected.Value);
        // Removing a leaves the list empty, so AnySelected turns false.
        host.List.TryRemove(items[0]);
        Assert.False(host.List.AnySelected.Value);
    }
}
