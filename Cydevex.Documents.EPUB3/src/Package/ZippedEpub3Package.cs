/*
 * Opens a zip archive as an EPUB package and exposes its version-3 books. The constructor creates
 * one AngleSharp browsing context with XML support, plus an XML parser and an HTML parser bound to
 * it. It passes the archive and both parsers to each book, so all books share them. Books are
 * built eagerly: the detected versions are filtered to Ver3 and collected into an array before the
 * constructor returns. Dispose releases the archive and the context.
 */
using AngleSharp;
using AngleSharp.Html.Parser;
using Cydevex.Documents.EPUB;
using System.IO.Compression;
using System.Linq;
using Cydevex.Documents.EPUB3.Book;
using XmlParser = AngleSharp.Xml.Parser.XmlParser;

namespace Cydevex.Documents.EPUB3.Package;

public sealed record ZippedEpub3Package : IEpub3Package, IDisposable
{
    private static readonly Uri baseUri = new Uri("http://example.com");

    private readonly ZipArchive _archive;
    private readonly IConfiguration _config = Configuration.Default.WithXml();
    private readonly IBrowsingContext _context;
    private readonly XmlParser _xmlParser;
    private readonly HtmlParser _htmlParser;
    public IEpub3Book[] Books { get; }

    public void Dispose()
    {
        this._archive.Dispose();
        _context.Dispose();
    }

    public ZippedEpub3Package(ZipArchive zipArchive)
    {
        this._archive = zipArchive;
        _context = BrowsingContext.New(_config);
        _xmlParser = new XmlParser(default, _context);
        _htmlParser = new HtmlParser(default, _context);

        Books = InitializeBooks(zipArchive, _xmlParser, _htmlParser).ToArray();
    }

    private static IEnumerable<IEpub3Book> InitializeBooks(
        ZipArchive zip,
        XmlParser xmlParser,
        HtmlParser htmlParser
    )
    {
        var targets = Epub.DetectVersion(zip).ToArray();

        foreach (var x in targets)
        {
            if (x.Version == EpubVer.Ver3)
            {
                yield return new ZippedEpub3Book(zip, x, xmlParser, htmlParser);
            }
        }
    }

    private static Uri AsUri(ZipArchiveEntry entry)
    {
        return new Uri(baseUri, entry.FullName);
    }

    private static string AsEntryName(Uri uri)
    {
        // LocalPath keeps only the path, so example.com/OEBPS/a.xhtml gives /OEBPS/a.xhtml, then
        // OEBPS/a.xhtml, matching the entry name.
        return uri.LocalPath.TrimStart('/');
    }
}
