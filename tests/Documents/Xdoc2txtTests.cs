/*
 * Opens three files through one file list host: an HTML page and an RTF letter that each declare
 * Shift_JIS, and a twelve-byte file named .doc. It then checks the text read from each, in the
 * order the paths were given.
 */
using System.Text;
using Cydevex.Documents.DataModel;
using Cydevex.Extensions.Text;
using JukeDoX4.Tests.FileList;

namespace JukeDoX4.Tests.Documents;

public sealed class Xdoc2txtTests : IDisposable
{
    private readonly TempDirectory _dir = new();

    public void Dispose() => _dir.Dispose();

    [Fact]
    public async Task Html_and_rtf_are_read_in_the_code_page_they_declare_and_a_binary_file_is_not_read()
    {
        CodePageInitializer.Initialize();
        var shiftJis = Encoding.GetEncoding("shift_jis");
        var html = Path.Combine(_dir.Path, "page.html");
        await File.WriteAllBytesAsync(html, shiftJis.GetBytes(
            """<html><head><meta http-equiv="Content-Type" content="text/html; charset=Shift_JIS"></head><body>日本語のページ</body></html>"""));
        // Each Shift_JIS byte becomes an RTF \'xx hex escape, so the text comes out right only if
        // the reader follows \ansicpg932.
        var escaped = string.Concat(shiftJis.GetBytes("日本語の文書").Select(b => $@"\'{b:x2}"));
        var rtf = _dir.Write("letter.rtf", $@"{{\rtf1\ansi\ansicpg932{{\fonttbl{{\f0\fcharset128 MS Mincho;}}}}\f0 {escaped}\par}}");
        var doc = Path.Combine(_dir.Path, "old.doc");
        await File.WriteAllBytesAsync(doc, [0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1, 0, 0, 0, 0]);

        var items = await new FileListHost(_dir.Path).Factory.OpenFromPathAsync([html, rtf, doc], CancellationToken.None);

        Assert.Equal("日本語のページ", Assert.IsType<PlainTextDocumentData>(items[0].Data.Value).Content.Value);
        // The RTF \par gives the trailing newline, which the HTML text does not have.
        Assert.Equal("日本語の文書\n", Assert.IsType<PlainTextDocumentData>(items[1].Data.Value).Content.Value);
        // The library reports the .doc as unreadable, so the item gets no text instead of its bytes.
        Assert.Null(items[2].Data.Value);
    }
}
