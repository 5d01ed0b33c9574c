/*
 * Holds a Master SMIL document as its base URI, a metadata collection and a list of ref entries,
 * and converts between that model and XML. Parse reads the metadata from the single head element
 * and the refs from the single body element. ToXml writes them back as a SMIL 1.0 document with
 * its DOCTYPE: meta elements go under head and ref elements go under body, in list order.
 */
using System.Xml.Linq;
using AngleSharp.Dom;
using AngleSharp.Xml.Dom;

namespace Cydevex.Documents.DAISY2.MasterSMIL;

/// <summary>
/// Master SMILドキュメントを表すクラスです。
/// </summary>
public sealed record MasterSmilDocument
{
    private readonly Uri _baseUri;
    private readonly MasterSmilMetadataCollection _metadata;
    private readonly List<MasterSmilRef> _refs;

    /// <summary>
    /// Master SMILドキュメントのベースURIを取得します。
    /// </summary>
    public Uri BaseUri => _baseUri;

    /// <summary>
    /// Master SMILドキュメントのメタデータを取得します。
    /// </summary>
    public MasterSmilMetadataCollection Metadata => _metadata;

    /// <summary>
    /// <body/> に含まれる SMIL ドキュメント（<ref /> タグ）のリストを取得します。
    /// </summary>
    public List<MasterSmilRef> Refs => _refs;

    public MasterSmilDocument(Uri baseUri, MasterSmilMetadataCollection metadata, List<MasterSmilRef> refs)
    {
        _baseUri = baseUri;
        _metadata = metadata;
        _refs = refs;
    }
    /// <summary>
    /// Starts an empty document with no extra metadata and no refs, so callers can fill Metadata
    /// and Refs themselves.
    /// </summary>
    public MasterSmilDocument(Uri baseUri)
    {
        _baseUri = baseUri;
        _metadata = new MasterSmilMetadataCollection();
        _refs = new List<MasterSmilRef>();
    }

    /// <summary>
    /// 入力された XML ドキュメントを解析し、Master SMIL ドキュメントを生成します。
    /// </summary>
    /// <param name="xml"></param>
    /// <returns></returns>
    public static MasterSmilDocument Parse(IXmlDocument xml)
    {
        var root = xml.DocumentElement;
        // SingleOrDefault gives null when there is no head, which yields an empty metadata
        // collection; it throws when the document has more than one head element.
        var head = root.GetElementsByTagName("head").SingleOrDefault();
        var refs = MasterSmilRefs(xml).ToList();

        var metadata = MasterSmilMetadataCollection.Parse(head);

        // The Uri constructor throws if the XML document's base URI is not an absolute URI.
        return new MasterSmilDocument(new Uri(xml.BaseUri), metadata, refs);
    }

    public XDocument ToXml()
    {
        return new XDocument(
            new XDocumentType("SMIL", "-//W3C//DTD SMIL 1.0//EN", "http://www.w3.org/TR/REC-SMIL/SMIL10.dtd", null),
            new XElement("smil",
                new XElement("head", Metadata.ToXml()),
                new XElement("body", Refs.Select(x => x.ToXml())))
            );
    }

    static IEnumerable<MasterSmilRef> MasterSmilRefs(IXmlDocument xml)
    {
        var body = xml.DocumentElement.GetElementsByTagName("body").SingleOrDefault();
        // A document without a body parses with zero refs rather than failing; more than one body
        // throws, as with head.
        if (body is null) return Enumerable.Empty<MasterSmilRef>();
        return body.GetElementsByTagName("ref").Select(MasterSmilRef.Parse);
    }
}
