/*
 * Reads a DAISY 3 book laid out as files on disk, starting from its OPF. The constructor parses
 * the OPF, then the NCX it references, then every spine SMIL in spine order, all with one
 * AngleSharp XML parser. NCX navigation points are matched against the flattened SMIL items to
 * split the reading order into heading groups. The text elements of each group are then looked up
 * by fragment id in their content documents, which are parsed on demand and cached.
 */
using System.Threading.Tasks;
using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Xml;
using AngleSharp.Xml.Dom;
using AngleSharp.Xml.Parser;
using Cydevex.Documents.NCX;
using Cydevex.Documents.OPF;
using Cydevex.Documents.SMIL;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Text;

namespace Cydevex.Documents.DAISY3;

public sealed class DirectoryDaisy3 : IDaisy3
{
    private readonly string _directory;
    private readonly string _opf;
    /// <summary>
    /// Holds parsed content documents keyed by absolute URL. OpenXml fills it, so each key is
    /// parsed only once.
    /// </summary>
    private readonly Dictionary<Uri, IXmlDocument> _miscXmlCache = new();
    private readonly IConfiguration _config;
    private readonly IBrowsingContext _context;
    private readonly XmlParser _xmlParser;

    public DirectoryDaisy3(string opf)
    {
        _opf = opf;
        // The whole folder holding the OPF is treated as the book root, and ExtractToDirectory
        // copies it.
        _directory = Path.GetDirectoryName(opf)!;

        _config = Configuration.Default.WithXml();
        _context = BrowsingContext.New(_config);
        _xmlParser = new XmlParser(default, _context);
        
        // Order matters here: the NCX and SMIL steps both read the parsed OPF.
        OpfDocument = InitializeOpf(opf, _xmlParser);
        NcxDocument = InitializeNcx(OpfDocument, _xmlParser);
        SmilDocuments = InitializeSmils(OpfDocument, _xmlParser);
    }

    public OpfDocument OpfDocument { get; }

    public NcxDocument NcxDocument { get; }

    public SmilDocument[] SmilDocuments { get; }

    public Stream OpenDocument(Uri uri)
    {
        return File.OpenRead(uri.LocalPath);
    }

    public IXmlDocument OpenXml(Uri uri)
    {
        var baseUrl = new Url(uri.AbsoluteUri);
        // A cache hit returns the same document instance as before, so all callers share it.
        if (_miscXmlCache.TryGetValue(baseUrl, out var document))
        {
            return document;
        }

        using var baseStream = OpenDocument(uri);
        
        var xml = _xmlParser.ParseDocument(baseStream);
        // Records the source URL on the parsed document as its base.
        if (xml is Document htm)
        {
            htm.BaseUrl = baseUrl;
        }
        
        _miscXmlCache.Add(baseUrl, xml);
        return xml;
    }

    public string GetText(Uri uri)
    {
        return GetXmlText(uri);
    }

    public Task ExtractToDirectory(string directory)
    {
        DirectoryEx.DirectoryCopy(_directory, directory, true, true);
        return Task.CompletedTask;
    }

    public IEnumerable<GroupedSmil> GroupHeadingNavigation()
    {
        // The NCX navMap and all SMIL bodies are flattened in spine order, so item indices follow
        // reading order.
        var heading = NcxDocument.NavMap.Flatten().ToArray();
        var items = SmilDocuments.SelectMany(x => x.Body.Flatten()).ToArray();
        return GroupHeading(heading, items);
    }

    public IEnumerable<Daisy3Text> GetTextByChapter()
    {
        var groups = GroupHeadingNavigation();
        foreach (var group in groups)
        {
            var navpoint = group.Key;
            var joined = GetText(this, group).JoinString("\r\n");
            // The leading group before the first matched heading has no navpoint, so it takes the
            // book title and a null level.
            var title = navpoint?.FirstLabelText() ?? NcxDocument.DocTitle.Text.Content;
            yield return new Daisy3Text(title, navpoint?.Level, joined);
        }
    }

    /// <summary>
    /// Looks up the element whose id equals the URI fragment, so "ch1.xml#p12" gives id "p12".
    /// Returns that element's trimmed text, or an empty string when no such element exists.
    /// </summary>
    public string GetXmlText(Uri uri)
    {
        var document = OpenXml(uri);
        var fragment = uri.Fragment.TrimStart('#');
        var element = document.GetElementById(fragment);
        return element is null ? "" : element.TextContent.Trim();
    }

    private static OpfDocument InitializeOpf(string opf, IXmlParser parser)
    {
        using var stream = File.OpenRead(opf);
        return Opf.Parse(parser, stream, new(opf));
    }

    private static NcxDocument InitializeNcx(OpfDocument opfDocument, XmlParser parser)
    {
        var ncx = opfDocument.Ncx();
        // A book whose OPF references no NCX cannot be opened.
        if (ncx is null) throw new ApplicationException();
        var path = PathHelper.NormalizePath(ncx.LocalPath);
        using var ncxStream = File.OpenRead(path);
        return Ncx.Parse(parser, ncxStream, new Uri(path));
    }

    private static SmilDocument[] InitializeSmils(OpfDocument opfDocument, XmlParser parser)
    {
        // Spine order fixes the order of SmilDocuments.
        var srcCollection = opfDocument.SpineHref.Select(tuple => tuple.ManifestItem.Href);
            
        return srcCollection.Select(uri =>
        {
            using var stream = File.OpenRead(uri.LocalPath);

            var document = parser.ParseDocument(stream);
            if (document is Document htm)
            {
                htm.BaseUrl = new Url(uri.AbsoluteUri);
            }

            return SmilDocument.Parse(document, SmilCompatibility.Daisy3);
        }).ToArray();
    }

    /// <summary>
    /// Cuts the items at the position of each heading found among them. With headings matched at 2
    /// and 5 in 8 items, the groups are (null, items 0-1), (first heading, 2-4) and (second
    /// heading, 5-7). The first group is always yielded, even when empty. Headings that are not
    /// found are dropped, and two headings at the same index produce an empty group.
    /// </summary>
    internal static IEnumerable<GroupedSmil> GroupHeading(ReadOnlyMemory<NcxNavPoint> heading, ReadOnlyMemory<ISmilItem> items)
    {
        // Sorting by index keeps every Slice start and length non-negative, even when NCX order
        // differs from item order.
        var matching = FindKeyIndex(heading, items).Where(x => x.index != -1).OrderBy(x => x.index).ToArray();

        NcxNavPoint? prevKey = null;
        int prevIndex = 0;
        
        for (var i = 0; i < matching.Length; i++)
        {
            var (key, index) = matching[i];
            yield return new GroupedSmil(prevKey, items.Slice(prevIndex, index - prevIndex));
            prevKey = key;
            prevIndex = index;
        }
        
        yield return new GroupedSmil(prevKey, items.Slice(prevIndex, items.Length - prevIndex));

        yield break;
    }

    internal static IEnumerable<(NcxNavPoint navpoint, int index)> FindKeyIndex(ReadOnlyMemory<NcxNavPoint> heading, ReadOnlyMemory<ISmilItem> items)
    {
        for (var i = 0; i < heading.Length; i++)
        {
            var index = FindIndexOfItems(items, heading.Span[i]);
            yield return (heading.Span[i], index);
        }

        yield break;
    }

    /// <summary>
    /// Returns the first item in the same file as the heading's content source, comparing
    /// AbsolutePath only. If the source has a fragment, the item's Id must also equal it. Returns
    /// -1 when nothing matches.
    /// </summary>
    internal static int FindIndexOfItems(ReadOnlyMemory<ISmilItem> items, NcxNavPoint heading)
    {
        var target = heading.Content.Source;
        
        for (var i = 0; i < items.Length; i++)
        {
            // セリフに指定されているURL
            var spanItem = items.Span[i];
                
            // テキストが含まれているパスと見出しのパスが異なるものは除外する
            var url = spanItem.BaseUri;
            if (url.AbsolutePath != target.AbsolutePath)
            {
                continue;
            }

            // ターゲットのフラグメント部分が設定されていないならパスの一致で該当とする
            if (target.Fragment.IsNullOrWhiteSpace())
            {
                return i;
            }
            
            var fragment = target.Fragment.TrimStart('#');
            
            // フラグメントメント部分が設定されているなら異なる場合は該当なし
            if (spanItem.Id != fragment)
            {
                continue;
            }
                
            return i;
        }

        return -1;
    }

    /// <summary>
    /// Only text items that carry a source reference contribute, and all other items are skipped.
    /// Text is fetched through the IDaisy3 passed in.
    /// </summary>
    internal static IEnumerable<string> GetText(IDaisy3 daisy3, GroupedSmil groupedSmil)
    {
        foreach (var item in groupedSmil)
        {
            if (item is SmilText && item is ISmilMediaObject mediaObject && mediaObject.SourceRef() is { } uri)
            {
                yield return daisy3.GetText(uri);
            }
        }

        yield break;
    }
}
