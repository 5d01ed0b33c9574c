/*
 * Reads a DAISY3 book stored in a zip archive. The constructor parses the OPF package entry, then
 * the NCX it names, then each SMIL document in its spine, all with one AngleSharp XML parser. Zip
 * entry names become absolute URIs under a fixed base and convert back through their path. Chapter
 * text comes from splitting the flattened SMIL items at the item each NCX heading points to, then
 * joining the text each group's text items reference.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Xml.Parser;
using AngleSharp.Xml.Dom;
using AngleSharp.Xml;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Text;
using Cydevex.Documents.NCX;
using Cydevex.Documents.OPF;
using Cydevex.Documents.SMIL;

namespace Cydevex.Documents.DAISY3;

/// <summary> zip 形式の DAISY3 ファイル群の操作を行います。 </summary>
public sealed class ZippedDaisy3 : IDaisy3
{

    public ZippedDaisy3(ZipArchive zipArchive, string opfEntryName)
    {
        this._zipArchive = zipArchive;
        this._config = Configuration.Default.WithXml();
        this._context = BrowsingContext.New(this._config);
        this._xmlParser = new XmlParser(new XmlParserOptions(), this._context);
        this._miscXmlCache = new Dictionary<Uri, IXmlDocument>();
        // The NCX and SMIL steps both read from OpfDocument, so the OPF must be parsed first.
        this.OpfDocument = InitializeOpf(this._zipArchive, opfEntryName, this._xmlParser);
        this.NcxDocument = InitializeNcx(this.OpfDocument, zipArchive, this._xmlParser);
        this.SmilDocuments = InitializeSmils(this.OpfDocument, zipArchive, this._xmlParser);
    }

    public Stream OpenDocument(Uri uri)
    {
        var path = AsEntryName(uri);
        return this._zipArchive.GetEntry(path).Open();
    }

    public IXmlDocument OpenXml(Uri uri)
    {
        // The cache key is the AngleSharp Url cast back to Uri. System.Uri equality ignores the
        // fragment, so requests for different ids in one entry share one parsed document.
        var url = new Url(uri.AbsoluteUri);
        if(this._miscXmlCache.TryGetValue((Uri)url, out var document)){ return document; }

        using var stream = this.OpenDocument(uri);
        var result = this._xmlParser.ParseDocument(stream);

        // This stamps the document with its own address, which later lookups can resolve against.
        if(result is Document d) { d.BaseUrl = url; }
        this._miscXmlCache.Add((Uri)url, result);

        return result;      
    }

    public string GetText(Uri uri)
    {
        return this.GetXmlText(uri);
    }

    public Task ExtractToDirectory(string directory)
    {
        this._zipArchive.ExtractToDirectory(directory);

        return Task.CompletedTask;
    }

    public IEnumerable<Daisy3Text> GetTextByChapter()
    {
        foreach(var grouped in this.GroupHeadingNavigation()) {
            var current = grouped.Key;
            var text = String.Join("\r\n", EnumerateTexts(this, grouped));
            // The first group has no heading and covers content before the first matched heading,
            // so it takes the book's title as its label.
            var label = current is { } ? current.FirstLabelText() : this.NcxDocument.DocTitle.Text.Content;
            yield return new Daisy3Text(label, current?.Level, text);
        }
    }

    public IEnumerable<GroupedSmil> GroupHeadingNavigation()
    {
        var headings = this.NcxDocument.NavMap.Flatten().ToArray();
        // All SMIL bodies are flattened into one sequence in spine order, so the indices found by
        // Matching are positions across the whole book.
        var smils = this.SmilDocuments.SelectMany(x => x.Body.Flatten()).ToArray();

        return Group(headings, smils);
    }

    public OpfDocument OpfDocument { get; }
    public NcxDocument NcxDocument { get; }
    public SmilDocument[] SmilDocuments { get; }

    public string GetXmlText(Uri uri)
    {
        var doc = this.OpenXml(uri);
        // The fragment without '#' is taken as the element id.
        var id = uri.Fragment.TrimStart('#');

        var element = doc.GetElementById(id);
        if(element is null) { return ""; }

        return element.TextContent.Trim();
    }

    static OpfDocument InitializeOpf(ZipArchive zip, string opfEntryName, IXmlParser parser)
    {
        // A missing OPF entry throws ArgumentException, with the parameter name as its message.
        var opfEntry = zip.GetEntry(opfEntryName)
            ?? throw new ArgumentException(nameof(opfEntryName));
        using var stream = opfEntry.Open();

        return Opf.Parse(parser, stream, AsUri(opfEntry));
    }

    static NcxDocument InitializeNcx(OpfDocument opfDocument, ZipArchive zip, IXmlParser parser)
    {
        // An OPF that yields no NCX reference throws ApplicationException.
        var ncxUri = opfDocument.Ncx()
            ?? throw new ApplicationException();
        var entryName = AsEntryName(ncxUri);
        var ncxEntry = zip.GetEntry(entryName);
        {
            using var stream = ncxEntry!.Open();
            return Ncx.Parse(parser, stream, AsUri(ncxEntry));
        }
    }

    static SmilDocument[] InitializeSmils(OpfDocument opfDocument, ZipArchive zip, IXmlParser parser)
    {
        // One SmilDocument is built per spine item, in spine order.
        return opfDocument.SpineHref.Select(x => x.Item2.Href).Select(uri =>
        {
            var entryName = AsEntryName(uri);
            var entry = zip.GetEntry(entryName);
            using var stream = entry!.Open();
            var xml = parser.ParseDocument(stream);
            // The base URL gives every SMIL item a BaseUri whose path Matching compares with NCX
            // content sources.
            if(xml is Document document) { document.BaseUrl = new Url(uri.AbsoluteUri); }
            return SmilDocument.Parse(xml, SmilCompatibility.Daisy3);
        }).ToArray();
    }

    static readonly Uri baseUri = new Uri("http://example.com");
    private readonly ZipArchive _zipArchive;
    private readonly Dictionary<Uri, IXmlDocument> _miscXmlCache;

    private readonly IConfiguration _config;
    private readonly IBrowsingContext _context;
    private readonly XmlParser _xmlParser;

    static Uri AsUri(ZipArchiveEntry entry)
    {
        return new Uri(baseUri, entry.FullName);
    }

    static string AsEntryName(Uri uri)
    {
        return uri.LocalPath.TrimStart('/');
    }

    internal static IEnumerable<string> EnumerateTexts(IDaisy3 daisy3, GroupedSmil groupedSmil) {
        foreach(var item in groupedSmil) {
            // Only SmilText items contribute, and items without a source reference are skipped.
            if(item is SmilText) {
                var media = item as ISmilMediaObject;
                if(media is { }) {
                    var source = media.SourceRef();
                    if(source is { }) {
                        yield return daisy3.GetText(source);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Headings with no match are dropped and the rest are ordered by item index. For example, with
    /// matches at 0 and 3 over 5 items, this yields (null, items 0..0), (h1, 0..3) and (h2, 3..5).
    /// The leading group is always produced even when empty. Two headings on the same index leave
    /// the earlier one an empty group.
    /// </summary>
    internal static IEnumerable<GroupedSmil> Group(ReadOnlyMemory<NcxNavPoint> heading, ReadOnlyMemory<ISmilItem> items)
    {
        var matching = Matching(heading, items)
            .Where(x => x.Item2 != -1)
            .OrderBy(x => x.Item2)
            .ToArray();

        NcxNavPoint? current = null;
        int nextIndex = 0;

        for(var i = 0; i < matching.Length; i++) {
            var (next, index) = matching[i];
            yield return new GroupedSmil(current, items.Slice(nextIndex, index - nextIndex));
            current = next;
            nextIndex = index;
        }

        yield return new GroupedSmil(current, items.Slice(nextIndex, items.Length - nextIndex));
    }

    internal static IEnumerable<(NcxNavPoint, int)> Matching(ReadOnlyMemory<NcxNavPoint> heading, ReadOnlyMemory<ISmilItem> items)
    {
        for(var i = 0; i < heading.Length; i++) {
            var index = Matching(items, heading.Span[i]);
            yield return (heading.Span[i], index);
        }
    }

    /// <summary>
    /// Finds the first item whose base path equals the heading's source path. With a fragment, the
    /// item's Id must also equal it. Without one, the file's first item matches. It returns -1 if
    /// nothing matches.
    /// </summary>
    internal static int Matching(ReadOnlyMemory<ISmilItem> items, NcxNavPoint heading)
    {
        var uri = heading.Content.Source;
        for(var i = 0; i < items.Length; i++) {
            var item = items.Span[i];
            if(item.BaseUri.AbsolutePath == uri.AbsolutePath) {
                if(uri.Fragment.IsNullOrWhiteSpace()) { return i; }
                var fmtFragment = uri.Fragment.TrimStart('#');
                if(item.Id == fmtFragment) { return i; }
            }
        }

        return -1;
    }
}
