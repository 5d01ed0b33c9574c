/*
 * Packs minimal EPUB 2 and EPUB 3 books into zip files and checks version detection, opening
 * through the rootfile path, chapter text under each ruby mode, and ruby extraction. Both books
 * share the container that points at OEBPS/content.opf and the same chapter file, whose h1 and h2
 * ids are targeted by an NCX in EPUB 2 and by a nav document in EPUB 3. A last test feeds parsed
 * HTML and DTBook documents straight to the content document classes to check that only reading
 * text comes out.
 */
using AngleSharp.Html.Parser;
using AngleSharp.Xml.Parser;
using Cydevex.Documents.EPUB;
using Cydevex.Documents.EPUB2;
using Cydevex.Documents.EPUB2.Content;
using Cydevex.Documents.EPUB3;
using Cydevex.Documents.EPUB3.Content;

namespace JukeDoX4.Tests.Documents;

public sealed class EpubTests : IDisposable
{
    /// <summary>
    /// Points every book at OEBPS/content.opf, the path DetectVersion reports as RootFile.FullPath.
    /// </summary>
    private const string Container = """
        <?xml version="1.0" encoding="utf-8"?>
        <container version="1.0" xmlns="urn:oasis:names:tc:opendocument:xmlns:container">
        <rootfiles><rootfile full-path="OEBPS/content.opf" media-type="application/oebps-package+xml"/></rootfiles>
        </container>
        """;

    /// <summary>
    /// Holds one ruby (base 漢字, reading かんじ) in the first section; h1 and h2 are the anchors the
    /// tables of contents point to.
    /// </summary>
    private const string Chapter = """
        <?xml version="1.0" encoding="utf-8"?>
        <html xmlns="http://www.w3.org/1999/xhtml"><head><title>本</title></head>
        <body><h1 id="h1">第一章</h1><p><ruby>漢字<rt>かんじ</rt></ruby>を読む。</p><h2 id="h2">第二節</h2><p>終わり。</p></body></html>
        """;

    private readonly TempDirectory _dir = new();

    public void Dispose() => _dir.Dispose();

    /// <summary>
    /// Word mode keeps only the ruby base, while Both keeps the base followed directly by its
    /// reading.
    /// </summary>
    [Theory]
    [InlineData(Epub2RubyMode.Word, "漢字を読む。")]
    [InlineData(Epub2RubyMode.Both, "漢字かんじを読む。")]
    public void An_epub2_book_gives_its_text_by_chapter_with_the_chosen_ruby_part(Epub2RubyMode mode, string expected)
    {
        // The mimetype entry comes first, as the EPUB container format expects.
        var file = _dir.Zip("book.epub",
            ("mimetype", "application/epub+zip"),
            ("META-INF/container.xml", Container),
            ("OEBPS/content.opf", """
                <?xml version="1.0" encoding="utf-8"?>
                <package xmlns="http://www.idpf.org/2007/opf" version="2.0" unique-identifier="uid">
                <metadata xmlns:dc="http://purl.org/dc/elements/1.1/"><dc:title>本</dc:title><dc:identifier id="uid">urn:x</dc:identifier></metadata>
                <manifest><item id="ncx" href="toc.ncx" media-type="application/x-dtbncx+xml"/><item id="c1" href="c1.xhtml" media-type="application/xhtml+xml"/></manifest>
                <spine toc="ncx"><itemref idref="c1"/></spine>
                </package>
                """),
            ("OEBPS/toc.ncx", """
                <?xml version="1.0" encoding="utf-8"?>
                <ncx xmlns="http://www.daisy.org/z3986/2005/ncx/" version="2005-1"><head/><docTitle><text>本</text></docTitle>
                <navMap>
                <navPoint id="n1" playOrder="1"><navLabel><text>第一章</text></navLabel><content src="c1.xhtml#h1"/>
                <navPoint id="n2" playOrder="2"><navLabel><text>第二節</text></navLabel><content src="c1.xhtml#h2"/></navPoint>
                </navPoint>
                </navMap></ncx>
                """),
            ("OEBPS/c1.xhtml", Chapter));

        var info = Assert.Single(Epub.DetectVersion(file));
        Assert.Equal(EpubVer.Ver2, info.Version);
        var book = Epub2.OpenBook(file, info.RootFile.FullPath);
        // Only entries that carry a chapter level are compared.
        var chapters = book.GetTextByChapter(mode).Where(x => x.ChapterLevel is not null).ToArray();

        // The nested navPoint gives 第二節 level 1 under 第一章 at level 0.
        Assert.Equal([("第一章", 0), ("第二節", 1)], chapters.Select(x => (x.ChapterName, x.ChapterLevel ?? -1)));
        Assert.Contains(expected, chapters[0].Text);
        Assert.Contains("終わり。", chapters[1].Text);
        // GetRubies takes no mode and returns the single base/reading pair whatever mode the test
        // ran with.
        Assert.Equal(("漢字", "かんじ"), book.GetRubies().Select(x => (x.RubyBase, x.RubyContent)).Single());
    }

    [Theory]
    [InlineData(Epub3RubyMode.Word, "漢字を読む。")]
    [InlineData(Epub3RubyMode.Both, "漢字かんじを読む。")]
    public void An_epub3_book_gives_its_text_by_chapter_with_the_chosen_ruby_part(Epub3RubyMode mode, string expected)
    {
        var file = _dir.Zip("book.epub",
            ("mimetype", "application/epub+zip"),
            ("META-INF/container.xml", Container),
            ("OEBPS/content.opf", """
                <?xml version="1.0" encoding="utf-8"?>
                <package xmlns="http://www.idpf.org/2007/opf" version="3.0" unique-identifier="uid">
                <metadata xmlns:dc="http://purl.org/dc/elements/1.1/"><dc:title>本</dc:title><dc:identifier id="uid">urn:x</dc:identifier></metadata>
                <manifest><item id="nav" href="nav.xhtml" media-type="application/xhtml+xml" properties="nav"/><item id="c1" href="c1.xhtml" media-type="application/xhtml+xml"/></manifest>
                <spine><itemref idref="c1"/></spine>
                </package>
                """),
            ("OEBPS/nav.xhtml", """
                <?xml version="1.0" encoding="utf-8"?>
                <html xmlns="http://www.w3.org/1999/xhtml" xmlns:epub="http://www.idpf.org/2007/ops"><head><title>目次</title></head>
                <body><nav epub:type="toc"><ol>
                <li><a href="c1.xhtml#h1">第一章</a><ol><li><a href="c1.xhtml#h2">第二節</a></li></ol></li>
                </ol></nav></body></html>
                """),
            ("OEBPS/c1.xhtml", Chapter));

        var info = Assert.Single(Epub.DetectVersion(file));
        Assert.Equal(EpubVer.Ver3, info.Version);
        var book = Epub3.OpenBook(file, info.RootFile.FullPath);
        // Unlike the EPUB 2 case, all entries are kept, and exactly the two nav headings are
        // expected.
        var chapters = book.GetTextByChapter(mode).ToArray();

        Assert.Equal(["第一章", "第二節"], chapters.Select(x => x.ChapterName));
        Assert.Contains(expected, chapters[0].Text);
        Assert.Contains("終わり。", chapters[1].Text);
        Assert.Equal(("漢字", "かんじ"), book.GetRubies().Select(x => (x.RubyBase, x.RubyContent)).Single());
    }

    [Fact]
    public void Content_documents_give_only_their_reading_text()
    {
        // The style and script contents and the head title must not appear in the output; Trim
        // removes only the whitespace around the paragraph text.
        var html = new HtmlParser().ParseDocument("<html><head><title>本</title></head><body><style>p{color:red}</style><p id=\"a\">本文。</p><script>var x = 1;</script></body></html>");
        var dtbook = new XmlParser().ParseDocument("""<dtbook xmlns="http://www.daisy.org/z3986/2005/dtbook/"><head><meta name="dc:Title" content="本"/></head><book><bodymatter><p id="a">本文。</p></bodymatter></book></dtbook>""");

        Assert.Equal("本文。", string.Concat(new XhtmlEpub2ContentDocument(html).GetTextPerId(Epub2RubyMode.Word).Select(x => x.Text)).Trim());
        Assert.Equal("本文。", string.Concat(new HtmlEpub3ContentDocument(html).GetTextPerId(Epub3RubyMode.Word).Select(x => x.Text)).Trim());
        Assert.Equal("本文。", string.Concat(new DtBookEpub2ContentDocument(dtbook).GetTextPerId(Epub2RubyMode.Word).Select(x => x.Text)).Trim());
    }
}
