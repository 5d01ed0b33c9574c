/*
 * Drives the text editor's chapter selector through a FileListHost. A two-chapter .docx is written
 * with the library's serializer and opened. Edits made in the selector's TextDocument are then
 * waited for in the chapters, and the saved copy is read back as an outline to check its text. A
 * plain text file shows the editor with no chapter list, and removing it from the list empties the
 * editor. RunToIdle and WaitUntil let the copies that run on the synchronization context finish
 * before anything is asserted.
 */
using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Documents.Docx;
using Cydevex.Documents.Editor;
using Cydevex.Extensions.IO;
using Cydevex.JukeDoX4.Edit.TextEditor.Chapter;
using JukeDoX4.Tests.FileList;
using Prism.Ioc;

namespace JukeDoX4.Tests.Edit;

/// <summary>
/// The text editor's chapter selector over the file list. The text edit module's registrations take
/// its WPF settings types, so the container builds the selector from the file list's registrations.
/// Copies between the editor document and the chapters run on the test's synchronization context,
/// as they would on the window's dispatcher.
/// </summary>
public sealed class ChapterSelectorTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance per test, so each test gets its own folder for the host and for
    /// book.docx.
    /// </summary>
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "jukedox4-edit-" + Guid.NewGuid().ToString("N"));

    public ChapterSelectorTests() => Directory.CreateDirectory(_dir);

    public void Dispose()
    {
        try { Directory.Delete(_dir, true); } catch (IOException) { }
    }

    private async Task<(FileListHost Host, ChapterSelector Chapters, IDocumentEditor Editor)> CreateEditor()
    {
        var host = new FileListHost(_dir);
        // The selector is resolved inside RunToIdle, so any work it posts when it is created has
        // run before the test opens a file.
        return (host, await FileListHost.RunToIdle(() => host.Container.Resolve<ChapterSelector>()), host.Container.Resolve<IDocumentEditor>());
    }

    private async Task<string> OpenBook(FileListHost host, ChapterSelector chapters)
    {
        var docx = Path.Combine(_dir, "book.docx");
        // ChapterNameIsInContent is set because each chapter's text begins with its name line, as
        // in "一章\n一章の本文。".
        using (var outline = new OutlineDocumentData(new DocumentOrigin(docx),
                   [new TextChapterSource("一章\n一章の本文。", 1, "一章", ChapterNameIsInContent: true), new TextChapterSource("二章\n二章の本文。", 1, "二章", ChapterNameIsInContent: true)], [], [], null))
            await new DocxOutlineDocumentDataContentSerializer().Serialize(docx, outline, CancellationToken.None);

        // The file is opened inside RunToIdle, so the selector has taken in the new document
        // before the test reads its chapters.
        await FileListHost.RunToIdle(() => host.Factory.OpenFromPathAsync([docx], CancellationToken.None));
        return docx;
    }

    private static async Task<string> SaveAndReadBack(FileListHost host, ChapterSelector chapters, string docx)
    {
        await chapters.SaveAsync(CancellationToken.None);
        // The save asks for exactly one file name, which the host's answers record, and writes the
        // copy into their save folder.
        var saved = Path.Combine(host.Answers.SaveFolder, Assert.Single(host.Answers.AskedFileNames));
        using var reread = await new DocxOutlineDocumentDataContentSerializer().Deserialize(saved, new DocumentOrigin(docx), new OutlineDocumentChapterHandler(), CancellationToken.None);
        return Assert.IsType<OutlineDocumentData>(reread).All.Value;
    }

    [Fact]
    public async Task Chapters_of_an_opened_book_are_selected_checked_edited_and_saved()
    {
        var (host, chapters, editor) = await CreateEditor();
        var docx = await OpenBook(host, chapters);
        Assert.Equal("ChapterSelectorView", editor.SelectedSelector.Value);
        Assert.Equal("TextEditControl", editor.SelectedEditor.Value);

        var second = chapters.TextChapters.Single(x => x.ChapterName.Value == "二章");
        // The selection is run to idle, so the second chapter's text has been copied into
        // TextDocument before the comparison.
        await FileListHost.RunToIdle(() => { chapters.SelectChapter(second); return second; });
        Assert.Equal(second.ChapterContent.Value, chapters.TextDocument.Text);

        // Checking and unchecking act at once, with no wait needed.
        chapters.CheckAll();
        Assert.Equal(chapters.TextChapters, chapters.CheckedTextChapters);
        chapters.UncheckAll();
        Assert.Empty(chapters.CheckedTextChapters);

        // The text is appended to the second chapter's document. The copy back into the chapter
        // runs later, which is why the test waits for it.
        chapters.TextDocument.Insert(chapters.TextDocument.TextLength, "追記。");
        await FileListHost.WaitUntil(() => second.ChapterContent.Value.EndsWith("追記。"));

        Assert.Contains("二章の本文。\n追記。", await SaveAndReadBack(host, chapters, docx));
    }

    [Fact]
    public async Task An_edit_of_the_whole_text_goes_into_its_chapter_and_is_saved()
    {
        var (host, chapters, _) = await CreateEditor();
        var docx = await OpenBook(host, chapters);
        // Right after opening, the whole text is selected, so an edit lands in whichever chapter
        // holds the edited position.
        Assert.True(chapters.SelectedTextChapter.Value?.IsAllText);

        var first = chapters.TextChapters.Single(x => x.ChapterName.Value == "一章");
        var firstText = first.ChapterContent.Value;

        // Adding 2 to the index puts the insert just after "二章" inside "二章の本文。", giving
        // "二章の追記の本文。" in the second chapter while the first chapter must stay as it was.
        chapters.TextDocument.Insert(chapters.TextDocument.Text.IndexOf("二章の本文。") + 2, "の追記");
        var second = chapters.TextChapters.Single(x => x.ChapterName.Value == "二章");
        await FileListHost.WaitUntil(() => second.ChapterContent.Value.Contains("二章の追記の本文。"));

        Assert.Equal(firstText, first.ChapterContent.Value);
        Assert.Contains("二章の追記の本文。", await SaveAndReadBack(host, chapters, docx));
    }

    [Fact]
    public async Task A_plain_text_is_edited_whole_without_the_chapter_list_and_closing_it_clears_the_editor()
    {
        var (host, chapters, editor) = await CreateEditor();
        var txt = Path.Combine(_dir, "memo.txt");
        File.WriteAllText(txt, "メモの本文。");

        var item = Assert.Single(await host.Factory.OpenFromPathAsync([txt], CancellationToken.None));
        await FileListHost.WaitUntil(() => chapters.TextDocument.Text == "メモの本文。");
        // A plain text has no selector view, so the selector name is empty while the text editor
        // still shows the file.
        Assert.Equal("", editor.SelectedSelector.Value);
        Assert.Equal("TextEditControl", editor.SelectedEditor.Value);
        Assert.Empty(chapters.TextChapters);

        // Removing the item must clear both the document text and the chosen editor.
        host.List.TryRemove(item);
        await FileListHost.WaitUntil(() => chapters.TextDocument.Text == "");
        Assert.Equal("", editor.SelectedEditor.Value);
    }
}
