/*
 * Builds an EPUB 2 book from an open ZIP archive, parsing everything in the constructor. The
 * package document found at the root-file path is parsed first. Its NCX reference and spine then
 * drive parsing of the navigation file and the content documents. Each entry gets an absolute URI
 * built from one fixed base plus its archive path, so relative references inside documents can be
 * resolved.
 */
using AngleSharp.Html.Parser;
using AngleSharp.Xml.Parser;
using Cydevex.Documents.EPUB;
using Cydevex.Documents.EPUB2.Content;
using Cydevex.Documents.NCX;
using Cydevex.Documents.OPF;
using System.IO.Compression;

namespace Cydevex.Documents.EPUB2.Book;

public sealed record ZippedEpub2Book : IEpub2Book
{
    private static readonly Uri baseUri = new("http://example.com");

    private readonly EpubInfo epubInfo;
    private readonly OpfDocument opf;
    private readonly NcxDocument ncx;
    private readonly IEpub2ContentDocument[] contents;

    /// <summary>
    /// Order matters: the OPF field must be set first, because the NCX and content steps read it
    /// through the OpfDocument property.
    /// </summary>
    public ZippedEpub2Book(ZipArchive zip, EpubInfo epubInfo, XmlParser xmlParser, HtmlParser htmlParser)
    {
        this.epubInfo = epubInfo;
        this.opf = InitializeOpf(zip, epubInfo, xmlParser);
        this.ncx = InitializeNcx(zip, OpfDocument, xmlParser);
        // ToArray forces the lazy iterator to run now, while the archive and its entry streams can
        // still be read.
        this.contents = InitializeContents(zip, OpfDocument, xmlParser, htmlParser).ToArray();
    }

    public EpubInfo EpubInfo => epubInfo;

    public OpfDocument OpfDocument => opf;

    public NcxDocument NcxDocument => ncx;

    public IEpub2ContentDocument[] Contents => contents;
    /// <summary>
    /// A missing root-file entry raises FileNotFoundException instead of returning null.
    /// </summary>
    private static OpfDocument InitializeOpf(ZipArchive zip, EpubInfo epubInfo, XmlParser xmlParser)
    {
        ZipArchiveEntry entry = zip.GetEntry(epubInfo.RootFile.FullPath) ?? throw new System.IO.FileNotFoundException();
        using System.IO.Stream stream = entry.Open();
        return Opf.Parse(xmlParser, stream, AsUri(entry));
    }

    private static NcxDocument InitializeNcx(ZipArchive zip, OpfDocument opf, XmlParser xmlParser)
    {
        // A package with no NCX reference fails with FileNotFoundException.
        Uri ncxUri = opf.Ncx() ?? throw new System.IO.FileNotFoundException();

        string ncxEntryPath = ncxUri.LocalPath.TrimStart('/');

        var ncxEntry = zip.GetEntry(ncxEntryPath);
        using var stream = ncxEntry.Open();
        return Ncx.Parse(xmlParser, stream, AsUri(ncxEntry));
    }

    private static IEnumerable<IEpub2ContentDocument> InitializeContents(ZipArchive zip, OpfDocument opf, XmlParser xmlParser, HtmlParser htmlParser)
    {
        // Spine order is kept, and items whose media type contains neither "html" nor "xml" are
        // skipped.
        foreach (var (spine, manifest) in opf.SpineHref)
        {
            // The html test must come first: "application/xhtml+xml" contains both strings, so
            // reordering would send XHTML to the DTBook parser.
            if (manifest.MediaType.Contains("html"))
            {
                string entryPath = AsEntryName(manifest.Href);
                var entry = zip.GetEntry(entryPath)!;
                Uri uri = AsUri(entry);
                using var stream = entry.Open();
                yield return XhtmlEpub2ContentDocument.Parse(htmlParser, stream, uri);
            }
            else if (manifest.MediaType.Contains("xml"))
            {
                string entryPath = AsEntryName(manifest.Href);
                var entry = zip.GetEntry(entryPath)!;
                Uri uri = AsUri(entry);
                using var stream = entry.Open();
                yield return DtBookEpub2ContentDocument.Parse(xmlParser, stream, uri);
            }
        }
    }

    private static Uri AsUri(ZipArchiveEntry entry) => new(baseUri, entry.FullName);
    private static string AsEntryName(Uri uri) => uri.LocalPath.TrimStart('/');
}
