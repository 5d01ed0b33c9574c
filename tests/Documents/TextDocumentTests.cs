/*
 * Checks the library's document readers and writers against small files in a temporary folder that
 * belongs to each test. A plain text is read in Shift_JIS or UTF-8, and an outline's joined text
 * follows edits to its chapters until it is saved. A Shift_JIS CSV is read with its header and
 * written back as UTF-8, and a CSV is created under a German culture. A mail file is split into
 * header, body and metadata. Tests that need Shift_JIS call CodePageInitializer before
 * Encoding.GetEncoding uses it.
 */
using System.Text;
using Cydevex.Documents.CSV;
using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Documents.DataModel.Metadata;
using Cydevex.Documents.EML;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Text;

namespace JukeDoX4.Tests.Documents;

public sealed class TextDocumentTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own folder, and the folder
    /// is deleted in Dispose.
    /// </summary>
    private readonly TempDirectory _dir = new();

    public void Dispose() => _dir.Dispose();

    [Theory]
    [InlineData("shift_jis")]
    [InlineData("utf-8")]
    public async Task A_plain_text_is_read_in_its_detected_encoding(string encodingName)
    {
        CodePageInitializer.Initialize();
        const string text = "吾輩は猫である。名前はまだ無い。どこで生れたかとんと見当がつかぬ。何でも薄暗いじめじめした所でニャーニャー泣いていた事だけは記憶している。";
        var path = Path.Combine(_dir.Path, "cat.txt");
        await File.WriteAllTextAsync(path, text, Encoding.GetEncoding(encodingName));

        using var data = await new PlainTextDocumentDataContentSerializer().Deserialize(path, null, CancellationToken.None);

        Assert.Equal(text, data.Content.Value);
        // Web names are lower case, so the InlineData names match the detected encoding directly.
        Assert.Equal(encodingName, data.Encoding?.WebName);
        Assert.Equal(new DocumentOrigin(path), data.DocumentOrigin);
        // The typed property and the interface property must return the same object, not a copy.
        Assert.Same(data.AllChapter, ((IDocumentData)data).AllChapter);
    }

    [Fact]
    public void An_outline_rebuilds_its_whole_text_from_the_chapters_and_tracks_changes_until_saved()
    {
        using var data = new OutlineDocumentData(new DocumentOrigin("/books/a.docx"),
            [new TextChapterSource("one", 1, "A"), new TextChapterSource("two", 1, "B")], [], [], null);
        // Chapters are joined with a single newline, so "one" and "two" give "one\ntwo".
        Assert.Equal("one\ntwo", data.All.Value);
        Assert.False(data.Modified.Value);

        data.Chapters[1].ChapterContent.Value = "three";

        Assert.Equal("one\nthree", data.All.Value);
        Assert.True(data.Modified.Value);
        // InitialData keeps the chapter texts as they were opened until Saved() takes the current
        // ones as the new baseline, which also clears Modified.
        Assert.Equal(["one", "two"], data.InitialData);
        data.Saved();
        Assert.False(data.Modified.Value);
        Assert.Equal(["one", "three"], data.InitialData);
    }

    [Fact]
    public async Task A_csv_table_is_read_with_its_header_and_written_back()
    {
        CodePageInitializer.Initialize();
        var source = Path.Combine(_dir.Path, "people.csv");
        // The third row's first field contains a comma, so it is quoted in the file, and the
        // reader must unquote it to "Smith, J".
        await File.WriteAllTextAsync(source, "名前,年齢\r\n山田,30\r\n\"Smith, J\",41\r\n", Encoding.GetEncoding("shift_jis"));

        // true makes the first row the column names; the test below passes false, and every row
        // then stays data.
        using var data = await CsvTable.ReadAsync(new DocumentOrigin(source), true, CancellationToken.None);

        Assert.Equal(["名前", "年齢"], data.Table.Columns.Select(x => x.Name));
        Assert.Equal(["山田", "30", "Smith, J", "41"], data.Table.Rows.SelectMany(x => x).Select(x => x.TextValue));
        Assert.Same(data.Chapter, data.OnlyChapter);

        data.Table.Rows[0][1].TextValue = "31";
        Assert.True(data.Modified.Value);
        var destination = Path.Combine(_dir.Path, "out", "people.csv");
        await CsvTable.WriteAsync(data, destination, CancellationToken.None);
        // The source was Shift_JIS, but the copy is read back as UTF-8 with its quoting and CRLF
        // line ends kept; only the edited age changes, from 30 to 31.
        Assert.Equal("名前,年齢\r\n山田,31\r\n\"Smith, J\",41\r\n", await File.ReadAllTextAsync(destination, Encoding.UTF8));
    }

    [Fact]
    public async Task A_new_csv_is_written_with_commas_whatever_the_current_culture()
    {
        var path = Path.Combine(_dir.Path, "new.csv");
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // de-DE uses a semicolon as its list separator, so a writer that took the separator from
        // the culture would not write commas. Restoring the culture in finally keeps the change
        // out of later tests on this thread.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try { await CsvTable.Create(path, "a,b\r\nc,d\r\n", CancellationToken.None); }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }

        // With no header row, all four values come back as cells.
        using var data = await CsvTable.ReadAsync(new DocumentOrigin(path), false, CancellationToken.None);
        Assert.Equal(["a", "b", "c", "d"], data.Table.Rows.SelectMany(x => x).Select(x => x.TextValue));
    }

    [Fact]
    public async Task A_mail_is_read_into_header_body_and_metadata()
    {
        // The Subject is an RFC 2047 encoded word in Base64, which the reader must decode to give
        // the metadata value checked below.
        var path = _dir.Write("mail.eml",
            "From: Taro <taro@example.com>\r\n" +
            "To: Hanako <hanako@example.com>\r\n" +
            "Subject: =?UTF-8?B?5Lya6K2w?=\r\n" +
            "MIME-Version: 1.0\r\n" +
            "Content-Type: text/plain; charset=utf-8\r\n" +
            "Content-Transfer-Encoding: 8bit\r\n" +
            "\r\n" +
            "こんにちは。\r\n明日の会議です。\r\n");

        using var eml = await Eml.LoadAsync(path, CancellationToken.None);
        var header = eml.Header();
        var body = eml.Body();
        var metadata = eml.Metadata().ToArray();

        Assert.Equal("ヘッダー", header.Name);
        // The header chapter puts a line break and a tab after each field name. Line ends are
        // normalised first, so the check holds whichever line ends the chapter uses.
        Assert.Contains("Subject\r\n\t", header.Content.ReplaceLineEndings("\r\n"));
        Assert.Equal("本文", body.Name);
        Assert.Equal("こんにちは。\n明日の会議です。\n", body.Content?.ReplaceLineEndings("\n"));
        Assert.Contains(new SimpleMetadata("Subject", "会議"), metadata);
        // Only these four fields become metadata, in file order, and the two content fields are
        // left out.
        Assert.Equal(["From", "To", "Subject", "MIME-Version"], metadata.Select(x => x.Name));
    }
}
