/*
 * Loads an EPUB 3 book from a zip archive, all at once in the constructor. It parses the OPF
 * package found at the root file path, then the navigation document the OPF names, then every
 * spine item whose media type contains "html". Navigation and content loading both read the parsed
 * OPF, so the OPF must be parsed first. Each parse gets an absolute URI built from a fixed base
 * and the entry's full name.
 */
using AngleSharp.Html.Parser;
using AngleSharp.Xml.Parser;
using Cydevex.Documents.EPUB;
using Cydevex.Documents.EPUB3.Content;
using Cydevex.Documents.EPUB3.Navigation;
using Cydevex.Documents.OPF;
using System.IO.Compression;

namespace Cydevex.Documents.EPUB3.Book;
public sealed record ZippedEpub3Book : IEpub3Book
{
    /// <summary>
    /// Base for turning entry names into absolute URIs; AsEntryName reads back only the path part.
    /// </summary>
    private readonly static Uri baseUri = new("http://example.com");

    private readonly EpubInfo epubInfo;
    private readonly OpfDocument opfDocument;
    private readonly EpubNavigationDocument navigationDocument;
    private readonly HtmlEpub3ContentDocument[] contents;

    public ZippedEpub3Book(ZipArchive zip, EpubInfo epubInfo, XmlParser xmlParser, HtmlParser htmlParser)
    {
        this.epubInfo = epubInfo;
        opfDocument = InitializeOpf(zip, epubInfo, xmlParser);
        navigationDocument = InitializeNavigation(zip, OpfDocument, htmlParser);
        // The spread runs the lazy iterator to the end here, so every content entry is opened and
        // parsed during construction.
        contents = [.. InitializeContents(zip, OpfDocument, xmlParser, htmlParser)];
    }

    public EpubInfo EpubInfo => epubInfo;
    public OpfDocument OpfDocument => opfDocument;
    public EpubNavigationDocument NavigationDocument => navigationDocument;
    public HtmlEpub3ContentDocument[] Contents => contents;


    private static OpfDocument InitializeOpf(ZipArchive zip, EpubInfo epubInfo, AngleSharp.Xml.Parser.IXmlParser xmlParser)
    {
        // A missing root file throws a FileNotFoundException with no message.
        var opfEntry = zip.GetEntry(epubInfo.RootFile.FullPath) ?? throw new FileNotFoundException();
        using var stream = opfEntry.Open();
        return Opf.Parse(xmlParser, stream, AsUri(opfEntry));
    }
    private static EpubNavigationDocument InitializeNavigation(ZipArchive zip, OpfDocument opf, AngleSharp.Html.Parser.IHtmlParser htmlParser)
        => opf.Nav() is { } navHref ? InitializeNavigation(zip, htmlParser, navHref) : throw new FileNotFoundException();
    private static EpubNavigationDocument InitializeNavigation(ZipArchive zip, AngleSharp.Html.Parser.IHtmlParser htmlParser, Uri navHref)
    {
        var entryName = AsEntryName(navHref);
        var navEntry = zip.GetEntry(entryName);
        using var stream = navEntry.Open();
        return EpubNavigation.Parse(htmlParser, stream, AsUri(navEntry));
    }
    private static IEnumerable<HtmlEpub3ContentDocument> InitializeContents(ZipArchive zip, OpfDocument opf, AngleSharp.Xml.Parser.IXmlParser xmlParser, AngleSharp.Html.Parser.IHtmlParser htmlParser)
    {
        foreach (var (_, item) in opf.SpineHref)
        {
            // This is a case-sensitive substring test, so "application/xhtml+xml" and "text/html"
            // pass, while images and other media are skipped.
            if (!item.MediaType.Contains("html")) continue;
            var entryName = AsEntryName(item.Href);
            var contentEntry = zip.GetEntry(entryName);
            var docUri = AsUri(contentEntry);
            using var stream = contentEntry.Open();
            yield return HtmlEpub3ContentDocument.Parse(htmlParser, stream, docUri);
        }
    }
    private static Uri AsUri(ZipArchiveEntry entry) => new Uri(baseUri, entry.FullName);
    /// <summary>
    /// LocalPath is unescaped, so "/OEBPS/ch%201.xhtml" becomes the entry name "OEBPS/ch 1.xhtml".
    /// </summary>
    private static string AsEntryName(Uri uri) => uri.LocalPath.TrimStart('/');
}
