/*
 * Builds the in-memory model of a DAISY 2 book from an IDaisy2Resource. It parses the NCC as HTML,
 * the optional master SMIL and each SMIL file as XML, then the text content files those SMIL files
 * point to. Initialize runs these stages in a fixed order because each stage consumes earlier
 * results. Every parser shares one AngleSharp browsing context owned by the disposable container
 * _d. Each parsed document gets its BaseUrl set to its source URI so that relative references
 * inside it resolve correctly. Static helpers align NCC headings with SMIL items and flatten a
 * document body into TextItem runs with newline markers.
 */
using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Html.Parser;
using AngleSharp.Xml.Dom;
using AngleSharp.Xml.Parser;
using Reactive.Bindings.Extensions;
using Cydevex.Documents.DAISY2.MasterSMIL;
using Cydevex.Documents.DAISY2.NCC;
using Cydevex.Documents.SMIL;
using Cydevex.Extensions.Text;
using Cydevex.SourceGenerators.Disposable;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Runtime.Serialization;

namespace Cydevex.Documents.DAISY2;

[Disposable("_d")]
internal partial class Daisy2Initializer : IDisposable
{
    private readonly IConfiguration _config;
    private readonly IBrowsingContext _context;
    private readonly IHtmlParser _htmlParser;
    private readonly IXmlParser _xmlParser;
    private readonly IDaisy2Resource _resource;

    /// <summary>
    /// Parsed text documents, keyed by absolute URL, so a file opened twice through the same
    /// initializer is parsed only once.
    /// </summary>
    private readonly Dictionary<Uri, IHtmlDocument> _miscHtmlCache = new();
    private readonly Dictionary<Uri, IXmlDocument> _miscXmlCache = new();

    /// <summary>
    /// The configuration enables XML so the XmlParser works, and the browsing context is added to
    /// _d so that disposing the initializer releases it.
    /// </summary>
    public Daisy2Initializer(IDaisy2Resource resource)
    {
        _resource = resource;
        _config = Configuration.Default.WithXml();
        _context = BrowsingContext.New(_config).AddTo(_d);
        _htmlParser = new HtmlParser(default, _context);
        _xmlParser = new XmlParser(default, _context);
    }

    /// <summary>
    /// The order matters: the SMIL list needs the NCC and the optional master SMIL, and text
    /// extraction needs both the NCC headings and the parsed SMIL items.
    /// </summary>
    public Daisy2Implements Initialize()
    {
        var nccDocument = InitializeNccDocument();
        var masterSmil = InitializeMasterSmilDocument();
        var smilDocuments = InitializeSmilDocuments(nccDocument, masterSmil);
        var textDocuments = InitializeTextDocuments(nccDocument, smilDocuments);
        return new(nccDocument, masterSmil, smilDocuments, textDocuments);
    }

    private NccDocument InitializeNccDocument()
    {
        using var nccStream = _resource.OpenNcc();
        var nccHtml = _htmlParser.ParseDocument(nccStream);
        // Only the concrete Document type exposes a settable BaseUrl; setting it to the NCC URI
        // lets NccDocument resolve navigation hrefs against it.
        if (nccHtml is Document nccDoc)
            nccDoc.BaseUrl = new(_resource.GetNccUri().AbsoluteUri);

        return NccDocument.Parse(nccHtml);
    }

    private MasterSmilDocument? InitializeMasterSmilDocument()
    {
        using var mastersmilStream = _resource.OpenMasterSmil();
        var mastersmilUri = _resource.GetMasterSmilUri();
        // A book without a master SMIL yields null here, which makes InitializeSmilDocuments fall
        // back to NCC links; the using declaration tolerates a null stream.
        if (mastersmilStream == null || mastersmilUri == null)
            return null;
        
        var mastersmilXml = _xmlParser.ParseDocument(mastersmilStream);
        if (mastersmilXml is Document mastersmilDoc)
            mastersmilDoc.BaseUrl = new(mastersmilUri.AbsoluteUri);

        return MasterSmilDocument.Parse(mastersmilXml);
    }

    private SmilDocument[] InitializeSmilDocuments(NccDocument nccDocument, MasterSmilDocument? masterSmilDocument)
    {
        // The master SMIL, when present, is the authoritative list of SMIL files; otherwise the
        // list is derived from every NCC navigation link.
        IEnumerable<Uri> allSmilUris()
        {
            if (masterSmilDocument is not null)
            {
                return masterSmilDocument.Refs
                    .Where(x => x.Src is not null)
                    .Select(x => new Uri(masterSmilDocument.BaseUri, x.Src))
                    .Distinct();
            }
            else
            {
                return nccDocument.Navigation
                    .Where(x => x.Href is not null)
                    .Select(x => new Uri(nccDocument.BaseUri, x.Href))
                    .Select(u => new Uri(u.GetLeftPart(UriPartial.Path)))
                    .Distinct();
            }
        }

        // ToArray forces each SMIL file to be opened and parsed immediately, so every stream is
        // disposed inside its own lambda.
        return allSmilUris()
            .Select(uri =>
            {
                using var smilStream = _resource.Open(uri);
                var smilXml = _xmlParser.ParseDocument(smilStream);
                if (smilXml is Document smilDoc)
                    smilDoc.BaseUrl = new(uri.AbsoluteUri);

                return SmilDocument.Parse(smilXml, SmilCompatibility.Daisy2);
            })
            .ToArray();
    }

    private TextDocument[] InitializeTextDocuments(NccDocument nccDocument, SmilDocument[] smilDocuments)
    {
        IEnumerable<TextDocument> allTextDocuments()
        {
            // Flattened SMIL items are cut into runs at NCC heading positions, and the text
            // references found in those runs decide which text files are read.
            var grouped = GroupHeadingNavigation(nccDocument, smilDocuments);
            var refs = grouped
                .SelectMany(ConsumeTextUrls).ToArray()
                .GroupBy(x => new Uri(x.GetLeftPart(UriPartial.Path)));

            foreach (var group in refs)
            {
                if (IsHtml(group.Key))
                {
                    var doc = OpenHtml(group.Key);
                    // A document without a body still gets an entry, with no items, so every
                    // referenced file appears in the result.
                    if (doc.Body is null)
                        yield return new TextDocument(group.Key, Array.Empty<TextItem>());
                    else
                        yield return new TextDocument(group.Key, ExtractText(doc.Body, [.. group]).ToArray());
                }
                else
                {
                    var doc = OpenXml(group.Key);
                    if (doc.Body is null)
                        yield return new TextDocument(group.Key, Array.Empty<TextItem>());
                    else
                        yield return new TextDocument(group.Key, ExtractText(doc.Body, [.. group]).ToArray());
                }
            }
        }

        return allTextDocuments().ToArray();
    }

    private IEnumerable<GroupedSmil> GroupHeadingNavigation(NccDocument nccDocument, SmilDocument[] smilDocuments)
    {
        // Only NccHeading entries split the items; other navigation kinds are ignored here. Items
        // from all SMIL files are concatenated in SMIL-file order.
        var heading = nccDocument.Navigation.OfType<NccHeading>().ToArray();
        var items = smilDocuments.SelectMany(x => x.Body.Flatten()).ToArray();
        return GroupHeadingNavigation(heading, items);
    }

    /// <summary>
    /// Only items that are SmilText and also ISmilMediaObject with a resolvable source contribute a
    /// URI; audio, images and text without a source are skipped.
    /// </summary>
    private IEnumerable<Uri> ConsumeTextUrls(GroupedSmil groupedSmil)
    {
        foreach (var item in groupedSmil)
        {
            if (item is not SmilText)
                continue;

            if (item is not ISmilMediaObject mo)
                continue;

            if (mo.SourceRef() is not Uri uri)
                continue;

            yield return uri;
        }
    }

    private IHtmlDocument OpenHtml(Uri uri)
    {
        // The URL is built from the absolute URI, so it serves both as cache key and as the
        // document's BaseUrl.
        var url = new Url(uri.AbsoluteUri);
        if (_miscHtmlCache.TryGetValue(url, out var cache))
            return cache;

        using var textStream = _resource.Open(uri);
        var doc = _htmlParser.ParseDocument(textStream);
        if (doc is Document d)
            d.BaseUrl = url;

        _miscHtmlCache.Add(url, doc);

        return doc;
    }

    private IXmlDocument OpenXml(Uri uri)
    {
        var url = new Url(uri.AbsoluteUri);
        if (_miscXmlCache.TryGetValue(url, out var cache))
            return cache;

        using var textStream = _resource.Open(uri);
        var doc = _xmlParser.ParseDocument(textStream);
        if (doc is Document d)
            d.BaseUrl = url;

        _miscXmlCache.Add(url, doc);

        return doc;
    }

    /// <summary>
    /// disposedValue makes repeated calls harmless; managed state, including the browsing context
    /// in _d, is released only when disposing is true.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                _d.Dispose();
            }

            disposedValue = true;
        }
    }

    [IgnoreDataMember]
    private bool disposedValue;

    #region 静的メソッド

    /// <summary>
    /// Only the path's extension is checked, case-insensitively, so CH1.HTM counts as HTML; any
    /// other extension, such as .xml, is sent to the XML parser.
    /// </summary>
    internal static bool IsHtml(Uri uri)
    {
        var path = uri.AbsolutePath;

        if (path.EndsWith(".html", StringComparison.InvariantCultureIgnoreCase))
            return true;
        if (path.EndsWith(".htm", StringComparison.InvariantCultureIgnoreCase))
            return true;
        if (path.EndsWith(".xhtml", StringComparison.InvariantCultureIgnoreCase))
            return true;

        return false;
    }

    /// <summary>
    /// Walks the body depth-first in document order. Each element yields a TextItem marked true
    /// when its id equals one of the referenced fragments. Example: &lt;p
    /// id="a"&gt;Hi&lt;br/&gt;there&lt;/p&gt; with ref #a gives p("", a, true), "Hi", br("\r\n"),
    /// "there", then "\r\n".
    /// </summary>
    internal static IEnumerable<TextItem> ExtractText(IElement body, Uri[] refs)
    {
        var ids = refs.Select(x => x.Fragment.TrimStart('#')).ToArray();

        // An explicit stack of mixed nodes and marker strings replaces recursion; strings are the
        // deferred line breaks of block elements.
        var stack = new Stack<object>();
        stack.Push(body);
        while (stack.Count > 0)
        {
            var item = stack.Pop();
            if (item is IElement element)
            {
                if (element.LocalName.Equals(TagNames.Br))
                {
                    yield return new TextItem(element, "\r\n", element.Id, ids.Contains(element.Id));
                }
                else
                {
                    yield return new TextItem(element, "", element.Id, ids.Contains(element.Id));
                }
                // The newline is pushed before the children, so it is popped only after the whole
                // subtree, ending the block after its content.
                if (IsNewLineElement(element))
                    stack.Push("\r\n");
                // Children are pushed in reverse so the first child is popped first, keeping
                // document order.
                foreach (var child in element.ChildNodes.Reverse())
                    stack.Push(child);
            }
            else if (item is IText itemEntry)
            {
                // Text nodes are trimmed and never flagged as referenced; node types other than
                // elements and text are dropped.
                yield return new TextItem(itemEntry, itemEntry.Text.Trim(), null, false);
                foreach (var child in itemEntry.ChildNodes.Reverse())
                    stack.Push(child);
            }
            else if (item is string newLine)
            {
                yield return new TextItem(null, newLine, null, false);
            }
        }
    }

    /// <summary>
    /// Names are compared exactly against AngleSharp's lowercase TagNames constants; a match makes
    /// ExtractText emit a line break after the element's content.
    /// </summary>
    internal static bool IsNewLineElement(IElement element)
    {
        if (element.LocalName == TagNames.P)
            return true;
        else if (element.LocalName == TagNames.H1)
            return true;
        else if (element.LocalName == TagNames.H2)
            return true;
        else if (element.LocalName == TagNames.H3)
            return true;
        else if (element.LocalName == TagNames.H4)
            return true;
        else if (element.LocalName == TagNames.H5)
            return true;
        else if (element.LocalName == TagNames.H6)
            return true;
        else if (element.LocalName == TagNames.Ul)
            return true;
        else if (element.LocalName == TagNames.Ol)
            return true;
        else if (element.LocalName == TagNames.Pre)
            return true;
        else if (element.LocalName == TagNames.Dl)
            return true;
        else if (element.LocalName == TagNames.Div)
            return true;
        else if (element.LocalName == TagNames.NoScript)
            return true;
        else if (element.LocalName == TagNames.BlockQuote)
            return true;
        else if (element.LocalName == TagNames.Form)
            return true;
        else if (element.LocalName == TagNames.Hr)
            return true;
        else if (element.LocalName == TagNames.Table)
            return true;
        else if (element.LocalName == TagNames.Fieldset)
            return true;
        else if (element.LocalName == TagNames.Address)
            return true;
        else if (element.LocalName == TagNames.Center)
            return true;
        else if (element.LocalName == TagNames.NoFrames)
            return true;
        else if (element.LocalName == TagNames.IsIndex)
            return true;
        else if (element.LocalName == TagNames.Dir)
            return true;
        else if (element.LocalName == TagNames.Menu)
            return true;
        return false;
    }

    /// <summary>
    /// Example: headings found at item 2 and item 5 of 8 items give (null, 0..2), (H1, 2..5), (H2,
    /// 5..8). If no heading matches, a single group (null, all items) results. If the first index
    /// is 0, the leading group is empty.
    /// </summary>
    internal static IEnumerable<GroupedSmil> GroupHeadingNavigation(ReadOnlyMemory<NccHeading> heading, ReadOnlyMemory<ISmilItem> items)
    {
        // Headings with no matching item are dropped. OrderBy is stable, so two headings at the
        // same index keep NCC order and the first one gets an empty group.
        var start = IndexOrder(heading, items)
            .Where(x => x.Index is not -1)
            .OrderBy(x => x.Index)
            .ToArray();

        NccHeading? beforeHeading = null;
        var head = 0;
        foreach (var (next, index) in start)
        {
            // Each run is labelled with the heading that precedes it; the run before the first
            // heading has a null heading.
            yield return new GroupedSmil(beforeHeading, items[head..index]);
            beforeHeading = next;
            head = index;
        }

        var hd = beforeHeading;
        // The final run reaches to the end of items, so no item is lost after the last heading.
        yield return new GroupedSmil(hd, items[head..]);
    }

    internal static IEnumerable<(NccHeading Next, int Index)> IndexOrder(ReadOnlyMemory<NccHeading> heading, ReadOnlyMemory<ISmilItem> items)
    {
        // アイテムに対して、ナビゲーションのインデックスを得る
        for (var i = 0; i < heading.Length; i++)
        {
            // Span is read at each use instead of being kept in a local, because a ref-struct span
            // cannot be held across yield in an iterator.
            var idx = IndexOrder(items, heading.Span[i]);
            yield return (heading.Span[i], idx);
        }
    }

    // ISmilItem を前から走査して、ナビゲーションに対応する最初のインデックスを得る
    // NonTextElement かどうかは見ないので、ナビゲーションに CSS セレクタがある場合はこの結果だと精度が低い
    internal static int IndexOrder(ReadOnlyMemory<ISmilItem> items, INccNavigation heading)
    {
        if (heading.Href is null)
            return -1;

        for (var i = 0; i < items.Length; i++)
        {
            var item = items.Span[i];
            // Only the path part is compared, so scheme, host and query differences are ignored.
            if (item.BaseUri.AbsolutePath == heading.Reference.AbsolutePath)
            {
                // Without a fragment, the heading maps to the first item of that SMIL file.
                // Otherwise ch2.smil#par_5 maps to the first item there whose Id is par_5.
                if (heading.Reference.Fragment.IsNullOrWhiteSpace())
                    return i;

                var id = heading.Reference.Fragment.TrimStart('#');
                if (item.Id == id)
                    return i;
            }
        }
        return -1;
    }
    #endregion
}
