/*
 * Builds small DAISY 2.02 and DAISY 3 books from inline XML in a temp folder, as plain files, as a
 * zip, and as a zip with Shift_JIS entry names. It checks discovery with Find, opening, text
 * grouped by chapter, heading navigation and metadata, and it also parses and writes back SMIL and
 * NCX directly. The constants reference each other: the NCC or NCX points at a.smil#x1 and #x2,
 * and each par's text points at t1 or t2 in the content file, so an id changed in one constant
 * must be changed in the others. Each test gets its own TempDirectory, which is disposed
 * afterward.
 */
using AngleSharp;
using AngleSharp.Xml.Parser;
using Cydevex.Documents.DAISY2;
using Cydevex.Documents.DAISY2.NCC;
using Cydevex.Documents.DAISY2.Xhtml;
using Cydevex.Documents.DAISY3;
using Cydevex.Documents.NCX;
using Cydevex.Documents.SMIL;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Text;

namespace JukeDoX4.Tests.Documents;

public sealed class DaisyTests : IDisposable
{
    /// <summary>
    /// The h1 and h2 headings each link to one par in a.smil; the generator and title metadata are
    /// checked later.
    /// </summary>
    private const string Daisy2Ncc = """
        <?xml version="1.0" encoding="utf-8"?>
        <html xmlns="http://www.w3.org/1999/xhtml" lang="ja">
        <head><title>Book</title><meta name="dc:title" content="Book"/><meta name="ncc:generator" content="test"/></head>
        <body>
        <h1 id="n1"><a href="a.smil#x1">Chapter One</a></h1>
        <h2 id="n2"><a href="a.smil#x2">Section</a></h2>
        </body></html>
        """;

    /// <summary>
    /// Par p1 pairs text with 0 to 1.5 s of audio in DAISY 2's npt form using clip-begin/clip-end;
    /// p2 has text only.
    /// </summary>
    private const string Daisy2Smil = """
        <?xml version="1.0" encoding="utf-8"?>
        <smil><head><meta name="dc:format" content="Daisy 2.02"/></head>
        <body><seq>
        <par id="p1"><text id="x1" src="content.html#t1"/><audio id="a1" src="a.mp3" clip-begin="npt=0.000s" clip-end="npt=1.500s"/></par>
        <par id="p2"><text id="x2" src="content.html#t2"/></par>
        </seq></body></smil>
        """;

    private const string Daisy2Content = """
        <html xmlns="http://www.w3.org/1999/xhtml"><head><title>Book</title></head>
        <body><p id="t1">First text.</p><p id="t2">Second text.</p></body></html>
        """;

    /// <summary>
    /// The manifest lists the NCX, the SMIL and the DTBook content, while the spine holds only the
    /// SMIL.
    /// </summary>
    private const string Daisy3Opf = """
        <?xml version="1.0" encoding="utf-8"?>
        <package xmlns="http://openebook.org/namespaces/oeb-package/1.0/" unique-identifier="uid">
        <metadata><dc-metadata xmlns:dc="http://purl.org/dc/elements/1.1/"><dc:Title>Book</dc:Title></dc-metadata></metadata>
        <manifest>
        <item id="ncx" href="book.ncx" media-type="application/x-dtbncx+xml"/>
        <item id="smil" href="a.smil" media-type="application/smil"/>
        <item id="text" href="content.xml" media-type="application/x-dtbook+xml"/>
        </manifest>
        <spine><itemref idref="smil"/></spine>
        </package>
        """;

    /// <summary>
    /// n2 is nested inside n1, which is where the levels 0 and 1 asserted below come from.
    /// </summary>
    private const string Daisy3Ncx = """
        <?xml version="1.0" encoding="utf-8"?>
        <ncx xmlns="http://www.daisy.org/z3986/2005/ncx/" version="2005-1">
        <head/><docTitle><text>Book</text></docTitle>
        <navMap>
        <navPoint id="n1" playOrder="1"><navLabel><text>Chapter One</text></navLabel><content src="a.smil#x1"/>
        <navPoint id="n2" playOrder="2"><navLabel><text>Section</text></navLabel><content src="a.smil#x2"/></navPoint>
        </navPoint>
        </navMap></ncx>
        """;

    /// <summary>
    /// Same structure as the DAISY 2 SMIL, but in the SMIL 2 namespace with clipBegin/clipEnd clock
    /// values.
    /// </summary>
    private const string Daisy3Smil = """
        <?xml version="1.0" encoding="utf-8"?>
        <smil xmlns="http://www.w3.org/2001/SMIL20/"><head/>
        <body><seq>
        <par id="p1"><text id="x1" src="content.xml#t1"/><audio id="a1" src="a.mp3" clipBegin="0:00:00.000" clipEnd="0:00:01.500"/></par>
        <par id="p2"><text id="x2" src="content.xml#t2"/></par>
        </seq></body></smil>
        """;

    /// <summary>
    /// t1 is a heading inside level1 and t2 a paragraph inside level2.
    /// </summary>
    private const string Daisy3Content = """
        <?xml version="1.0" encoding="utf-8"?>
        <dtbook xmlns="http://www.daisy.org/z3986/2005/dtbook/"><book><bodymatter>
        <level1><h1 id="t1">First text.</h1><level2><p id="t2">Second text.</p></level2></level1>
        </bodymatter></book></dtbook>
        """;

    private readonly TempDirectory _dir = new();

    public void Dispose() => _dir.Dispose();

    [Fact]
    public void A_daisy2_book_gives_its_text_by_chapter_and_its_heading_navigation()
    {
        _dir.Write("ncc.html", Daisy2Ncc);
        _dir.Write("a.smil", Daisy2Smil);
        _dir.Write("content.html", Daisy2Content);

        // Find on the folder must return exactly one origin; the opened book is disposable.
        var origin = Assert.Single(Daisy2.Find(_dir.Path));
        using var book = Daisy2.Open(origin);
        var chapters = book.GetTextByChapter().ToArray();
        var groups = book.GroupHeadingNavigation().ToArray();

        // DAISY 2 levels follow the heading tags, h1 giving 1 and h2 giving 2; "?? 0" only maps a
        // missing level.
        Assert.Equal([("Chapter One", 1), ("Section", 2)], chapters.Select(x => (x.ChapterName, x.ChapterLevel ?? 0)));
        Assert.Equal(["First text.", "Second text."], chapters.Select(x => x.Text.Trim()));
        // Expects three groups: a group with a null key first, then one per heading, holding 2, 3
        // and 1 items.
        Assert.Equal([null, "Chapter One", "Section"], groups.Select(x => x.Key?.Name));
        Assert.Equal([2, 3, 1], groups.Select(x => x.Count()));
        Assert.Equal("test", book.NccDocument.Metadata.KnownMetadata[Daisy2NccMetadata.Generator].Content);
        Assert.Equal("Book", book.NccDocument.Metadata.KnownMetadata[Daisy2NccMetadata.DtbTitle].Content);
    }

    [Fact]
    public void An_xhtml_document_declares_the_utf8_web_name()
    {
        var document = XHtmlDocument.Create(LanguageTag.Parse("ja"));

        Assert.Equal("utf-8", document.Declaration?.Encoding);
    }

    [Fact]
    public void A_daisy3_book_is_found_from_its_ncx_and_gives_its_text_by_chapter()
    {
        var opf = _dir.Write("book.opf", Daisy3Opf);
        var ncx = _dir.Write("book.ncx", Daisy3Ncx);
        _dir.Write("a.smil", Daisy3Smil);
        _dir.Write("content.xml", Daisy3Content);

        var origin = Assert.Single(Daisy3.Find(ncx));
        // Find is given the NCX path yet must return an origin naming the OPF beside it.
        Assert.Equal(new DocumentOrigin(opf), origin);
        var book = Daisy3.Open(origin);
        var chapters = book.GetTextByChapter().ToArray();

        // DAISY 3 yields a leading entry named after the book title, with a null level and empty
        // text, and then levels 0 and 1, unlike the 1 and 2 of DAISY 2.
        Assert.Equal([("Book", null), ("Chapter One", 0), ("Section", (int?)1)], chapters.Select(x => (x.ChapterName, x.ChapterLevel)));
        Assert.Equal(["", "First text.", "Second text."], chapters.Select(x => x.Text));
    }

    [Fact]
    public void A_zipped_daisy3_book_is_found_whatever_the_case_of_the_extension()
    {
        // The upper-case ".ZIP" name tests case-insensitive extension matching; the origin holds
        // the zip path plus the entry path inside it.
        var zip = _dir.Zip("BOOK.ZIP", ("book/book.opf", Daisy3Opf), ("book/book.ncx", Daisy3Ncx), ("book/a.smil", Daisy3Smil), ("book/content.xml", Daisy3Content));

        var origin = Assert.Single(Daisy3.Find(zip));

        Assert.Equal(new DocumentOrigin(zip, "book/book.opf"), origin);
    }

    [Fact]
    public void An_ncx_and_a_smil_are_parsed_and_the_smil_is_written_back()
    {
        // The SMIL document gets BaseUrl set by hand because it is parsed from a string, so its
        // relative src values need a base under the temp folder.
        using var context = BrowsingContext.New(Configuration.Default.WithXml());
        var parser = new XmlParser(new XmlParserOptions(), context);
        var baseUri = new Uri(Path.Combine(_dir.Path, "book.ncx"));

        // Ncx.Parse resolves content sources against baseUri, so they come back absolute; the
        // assertion turns them relative again with MakeRelativeUri.
        var ncx = Ncx.Parse(parser, new MemoryStream(System.Text.Encoding.UTF8.GetBytes(Daisy3Ncx)), baseUri);
        var smilXml = parser.ParseDocument(Daisy2Smil);
        ((AngleSharp.Dom.Document)smilXml).BaseUrl = new AngleSharp.Dom.Url(new Uri(baseUri, "a.smil").AbsoluteUri);
        var smil = SmilDocument.Parse(smilXml, SmilCompatibility.Daisy2);
        // The DAISY 2 SMIL is written as SMIL 1, keeping the npt clip form ("npt=1.500s") and the
        // SMIL 1.0 doctype checked below.
        var written = smil.ToXml(SmilCompatibility.Smil1);

        Assert.Equal("Book", ncx.DocTitle.Text?.Content);
        Assert.Equal([("Chapter One", 0, "a.smil#x1"), ("Section", 1, "a.smil#x2")],
            ncx.NavMap.Flatten().Select(x => (x.FirstLabelText(), x.Level ?? -1, baseUri.MakeRelativeUri(x.Content.Source).ToString())));
        Assert.Equal(["content.html#t1", "content.html#t2"], smil.Body.Flatten().OfType<SmilText>().Select(x => x.Src));
        Assert.Equal("smil", written.Root?.Name.LocalName);
        Assert.Equal("-//W3C//DTD SMIL 1.0//EN", written.DocumentType?.PublicId);
        var audio = Assert.Single(written.Descendants("audio"));
        Assert.Equal("npt=1.500s", audio.Attribute("clip-end")?.Value);
        Assert.Equal(["x1", "x2"], written.Descendants("text").Select(x => x.Attribute("id")?.Value));
    }

    [Fact]
    public void A_daisy2_ncc_may_repeat_a_known_metadata_name()
    {
        // Replace puts two dc:creator meta elements before the title; Order sorts them so the
        // assertion doesn't depend on the order they are stored in.
        _dir.Write("ncc.html", Daisy2Ncc.Replace("<title>", """<meta name="dc:creator" content="A"/><meta name="dc:creator" content="B"/><title>"""));
        _dir.Write("a.smil", Daisy2Smil);
        _dir.Write("content.html", Daisy2Content);

        using var book = Daisy2.Open(Assert.Single(Daisy2.Find(_dir.Path)));

        Assert.Equal(["A", "B"], book.NccDocument.Metadata.OfType<NccMeta>().Where(x => x.Name == "dc:creator").Select(x => x.Content).Order());
    }

    [Fact]
    public void Zipped_daisy_books_with_shift_jis_entry_names_open_from_what_find_returns()
    {
        // Both zips keep their files under a folder named 本, so Find has to decode the entry names
        // as Shift_JIS to match them.
        var daisy2 = ZipShiftJis("daisy2.zip", ("本/ncc.html", Daisy2Ncc), ("本/a.smil", Daisy2Smil), ("本/content.html", Daisy2Content));
        var daisy3 = ZipShiftJis("daisy3.zip", ("本/book.opf", Daisy3Opf), ("本/book.ncx", Daisy3Ncx), ("本/a.smil", Daisy3Smil), ("本/content.xml", Daisy3Content));

        using var book2 = Daisy2.Open(Assert.Single(Daisy2.Find(daisy2)));
        var origin3 = Assert.Single(Daisy3.Find(daisy3));

        Assert.Equal(new DocumentOrigin(daisy3, "本/book.opf"), origin3);
        Assert.Equal(["First text.", "Second text."], book2.GetTextByChapter().Select(x => x.Text.Trim()));
        Assert.Equal(["", "First text.", "Second text."], Daisy3.Open(origin3).GetTextByChapter().Select(x => x.Text));
    }

    private string ZipShiftJis(string name, params (string Entry, string Content)[] entries)
    {
        // Code page 932 is not among the encodings .NET provides by default, so initialization has
        // to run before GetEncoding(932).
        CodePageInitializer.Initialize();
        var path = Path.Combine(_dir.Path, name);
        // The encoding passed here applies to entry names only.
        using var zip = System.IO.Compression.ZipFile.Open(path, System.IO.Compression.ZipArchiveMode.Create, System.Text.Encoding.GetEncoding(932));
        foreach (var (entry, content) in entries)
        {
            // StreamWriter writes the content itself as UTF-8, which matches the XML declarations.
            using var writer = new StreamWriter(zip.CreateEntry(entry).Open());
            writer.Write(content);
        }
        return path;
    }

    [Fact]
    public void Clip_values_of_a_ref_and_a_textstream_are_read_and_written_back_under_daisy3_names()
    {
        // A ref and a textstream, each with clipBegin/clipEnd, are parsed and written back as
        // DAISY 3 and must keep the same attribute names and values.
        var xml = new XmlParser().ParseDocument("""<smil><head/><body><seq><ref id="r" src="a.txt" clipBegin="1s" clipEnd="2s"/><textstream id="t" src="b.rt" clipBegin="3s" clipEnd="4s"/></seq></body></smil>""");
        ((AngleSharp.Dom.Document)xml).BaseUrl = new AngleSharp.Dom.Url(new Uri(Path.Combine(_dir.Path, "a.smil")).AbsoluteUri);

        // Single also asserts that the body writes out as exactly one element.
        var written = SmilDocument.Parse(xml, SmilCompatibility.Daisy3).Body.ToXml(SmilCompatibility.Daisy3).Single();

        Assert.Equal(["1s", "2s", "3s", "4s"], written.Descendants().Where(x => x.Name.LocalName is "ref" or "textstream")
            .SelectMany(x => new[] { x.Attribute("clipBegin")?.Value, x.Attribute("clipEnd")?.Value }));
    }

    [Fact]
    public void Ncx_clip_values_are_read_with_a_decimal_dot_whatever_the_current_culture()
    {
        var xml = new XmlParser().ParseDocument("""<audio src="a.mp3" clipBegin="0:00:01.5" clipEnd="2.25s"/>""");
        ((AngleSharp.Dom.Document)xml).BaseUrl = new AngleSharp.Dom.Url(new Uri(Path.Combine(_dir.Path, "book.ncx")).AbsoluteUri);
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // de-DE uses a comma as its decimal separator, so a culture-dependent parse would misread
        // "1.5"; finally restores the thread's culture for later tests.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            var audio = NcxAudio.Parse(xml.DocumentElement);
            // The clock value 0:00:01.5 gives 1.5 s, and the timecount "2.25s" gives 2.25 s.
            Assert.Equal((1.5, 2.25), (audio!.ClipBegin.TotalSeconds, audio.ClipEnd.TotalSeconds));
        }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
    }
}
