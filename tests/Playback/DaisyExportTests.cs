/*
 * Checks the DAISY 2.02 export at two levels. The first three tests drive the page and SMIL models
 * directly. A heading and a span appended to a chapter become elements of content.html, and the
 * SMIL's text references point at their ids. A line break becomes a br, and a total elapsed time
 * over a day is written as hours past 24. The last test exports a three-chapter book through
 * Daisy2Generator in a PlaybackHost, then opens the result with Daisy2 to check its navigation,
 * metadata and text.
 */
using Prism.Ioc;
using System.Xml.Linq;
using Cydevex.Documents.DAISY2;
using Cydevex.Documents.DAISY2.NCC;
using Cydevex.Documents.DataModel;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Processing;
using Cydevex.Extensions.WPF.Prism.Ioc;
using Cydevex.JukeDoX4.Authentication.Types;
using Cydevex.JukeDoX4.Exports.Daisy;
using Cydevex.JukeDoX4.Exports.Daisy.Dialog;
using Cydevex.JukeDoX4.Exports.Daisy.Generator;
using Cydevex.JukeDoX4.Exports.Daisy.Generator.Audio;
using Cydevex.JukeDoX4.Exports.Daisy.Generator.Smil;
using Cydevex.JukeDoX4.Exports.Daisy.Generator.Text;
using Cydevex.Voices.Playback;

namespace JukeDoX4.Tests.Playback;

/// <summary>
/// DAISY 2.02 export of a book, as the export dialog starts it. The book's audio is MP3 made by
/// Media Foundation, a Windows component, and the encoder's thread ends the process when the
/// component is missing, so the whole export runs on Windows only; the page and SMIL it is built
/// from are tried everywhere.
/// </summary>
public sealed class DaisyExportTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("jukedox4-daisy-").FullName;

    public void Dispose()
    {
        // Only IOException is swallowed, so a folder still in use does not fail the run; other
        // exceptions still surface.
        try { Directory.Delete(_dir, true); } catch (IOException) { }
    }

    [Fact]
    public async Task A_chapter_heading_and_its_text_are_written_as_a_page_and_a_smil_pointing_into_it()
    {
        // The base URI only makes the models' URIs absolute; the files themselves are written into
        // _dir under their relative names.
        var baseUri = new Uri("http://localhost");
        var xhtml = new XhtmlFilePointer(new Daisy2XHtmlModel(new Uri(baseUri, "content.html"), KnownLanguageTags.Japanese), "content.html");
        var smil = new SmilFilePointer(new Daisy2SmilModel(new Uri(baseUri, "chapter-1.smil")), "chapter-1.smil");
        // A pointer to an audio file that got no clip, as when the heading's reading gave no audio.
        var audio = new AudioFilePointer(new Daisy2AudioModel(new Uri(baseUri, "chapter-1.mp3")), "chapter-1.mp3");

        var chapter = xhtml.AppendChapter();
        // AppendTextHeading(1, ...) yields an h2 on the page, with the id h2-2 that the SMIL
        // refers to below.
        smil.AppendSmil(audio, chapter.AppendTextHeading(1, "一章"));
        smil.AppendSmil(audio, chapter.AppendSpan("一章の本文。"));
        await xhtml.Model.Generate(_dir, new Uri(baseUri, "content.css"), CancellationToken.None);
        await smil.Model.Generate(_dir, "本", "book-1", "JukeDoX4", CancellationToken.None);

        var page = XDocument.Load(Path.Combine(_dir, "content.html"));
        var h2 = Assert.Single(page.Descendants(), x => x.Name.LocalName == "h2");
        Assert.Equal(("h2-2", "一章"), ((string?)h2.Attribute("id"), h2.Value));
        Assert.Equal("一章の本文。", h2.ElementsAfterSelf().Single(x => x.Name.LocalName == "span").Value);
        var texts = XDocument.Load(Path.Combine(_dir, "chapter-1.smil")).Descendants().Where(x => x.Name.LocalName == "text").Select(x => (string?)x.Attribute("src"));
        // Each appended item gets one text reference, in the order the items were appended.
        Assert.Equal(["content.html#h2-2", "content.html#span-3"], texts);
        Assert.DoesNotContain("<audio", File.ReadAllText(Path.Combine(_dir, "chapter-1.smil")));
    }

    [Theory]
    [InlineData("一行目\n二行目")]
    [InlineData("一行目\r\n二行目")]
    public void Each_line_break_in_a_text_becomes_a_br_between_the_lines(string text)
    {
        var model = new Daisy2XHtmlModel(new Uri("http://localhost/content.html"), KnownLanguageTags.Japanese);

        var span = model.AddSpan(null, text);

        // Both \n and \r\n give the same three nodes, so no \r is left at the end of the first
        // line.
        Assert.Equal(["一行目", "br", "二行目"], span.ChildrenContainer.Nodes().Select(x => x is XElement e ? e.Name.LocalName : ((XText)x).Value));
    }

    [Fact]
    public async Task A_total_elapsed_time_of_a_day_or_more_is_written_in_whole_hours()
    {
        // 1 day, 1 hour, 30 minutes and 5 seconds make 25 hours, 30 minutes and 5 seconds, hence
        // 25:30:05.
        var smil = new Daisy2SmilModel(new Uri("http://localhost/chapter-9.smil")) { NccTotalElapsedTime = new TimeSpan(1, 1, 30, 5) };
        await smil.Generate(_dir, "本", "book-1", "JukeDoX4", CancellationToken.None);

        var meta = XDocument.Load(Path.Combine(_dir, "chapter-9.smil")).Descendants().Single(x => (string?)x.Attribute("name") == "ncc:totalElapsedTime");
        Assert.Equal("25:30:05", (string?)meta.Attribute("content"));
    }

    [Fact]
    public async Task A_book_is_exported_as_daisy2_with_a_heading_per_chapter()
    {
        if (!OperatingSystem.IsWindows()) return;

        // On top of the free grade, the grade turns on DAISY export and the FineSpeech voice.
        using var host = new PlaybackHost(_dir, Grade.Free with { FunctionExportDaisy = true, FunctionVoiceFinespeech = true });
        host.Container.RegisterJsonOption<DaisyExportSetting, DaisyExportSettingOwner>();
        var item = await PlaybackTests.OpenBook(host, _dir);
        var folder = Path.Combine(_dir, "daisy", "book");
        var log = new List<string>();

        // result is declared outside the using blocks, so the generator and the error subscription
        // are both disposed before the assertions run.
        Daisy2ExportResult result;
        using (var generator = new Daisy2Generator(host.Container.Resolve<ILockProcessService>(), host.Container.Resolve<ReadingBuilder>(),
                   host.Container.Resolve<DaisyExportSettingOwner>(), item, item.Data.Value!)
               {
                   SaveFolder = folder,
                   DocumentTitle = "本",
                   Creator = "作成者",
                   Identifier = "book-1",
                   Generator = "JukeDoX4",
                   Language = KnownLanguageTags.Japanese,
               })
        using (generator.Errors.Subscribe(log.Add))
        {
            result = await generator.ExportAsync();
        }

        Assert.Contains(log, x => x.StartsWith("チャプターの内容を出力しました。 チャプター名: 三章"));
        Assert.True(result.Succeed);
        using var book = Daisy2.Open(Assert.Single(Daisy2.Find(folder)));
        // The navigation holds a heading for the book's title, followed by one heading per
        // chapter.
        Assert.Equal(["本", "一章", "二章", "三章"], book.NccDocument.Navigation.OfType<NccHeading>().Select(x => x.Name));
        Assert.Equal("JukeDoX4", book.NccDocument.Metadata.KnownMetadata[Daisy2NccMetadata.Generator].Content);
        Assert.Contains(book.GetTextByChapter(), x => x.Text.Contains("二章の本文。"));
        // After the export, the setting owner's base folder is the parent of the folder the book
        // was saved in.
        Assert.Equal(Path.Combine(_dir, "daisy"), host.Container.Resolve<DaisyExportSettingOwner>().SaveFolderBase.FullPath);
    }
}
