/*
 * Reads an OPF package with AngleSharp's XML parser and turns its manifest, spine and metadata
 * into records. Parse uses a parser the caller supplies, while GetVersion and GetNcx each build
 * and dispose their own XML browsing context. Every reader goes through Package, so a document
 * with no package element or with several throws.
 */
using System.Runtime.CompilerServices;
using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Xml.Dom;
using AngleSharp.Xml.Parser;
using Cydevex.Documents.OPF;

namespace Cydevex.Documents.OPF;

public static class Opf
{
  public static OpfDocument Parse(IXmlParser parser, Stream stream, Uri baseUri)
  {
    var document = parser.ParseDocument(stream);
    // Only the concrete Document type lets the base URL be set. It has to be set before Manifest
    // runs, because OpfManifestItem.Parse resolves each href against the element's BaseUrl.
    if (document is Document doc)
      doc.BaseUrl = new(baseUri.AbsoluteUri);

    var opfManifestItems = Manifest(document);
    var opfSpineItems = Spine(document);
    var opfMetadatas = Metadata(document);

    return new(opfManifestItems, opfSpineItems, opfMetadatas);
  }

  public static string? GetVersion(Stream stream)
  {
    using var context = BrowsingContext.New(Configuration.Default.WithXml())!;
    var parser = new XmlParser(default, context);
    var document = parser.ParseDocument(stream);
    return Package(document).GetAttribute("version");
  }

  public static Uri? GetNcx(Stream stream, Uri baseUri)
  {
    using var context = BrowsingContext.New(Configuration.Default.WithXml())!;
    var parser = new XmlParser(default, context);
    var document = parser.ParseDocument(stream);
    if (document is Document doc)
      doc.BaseUrl = new(baseUri.AbsoluteUri);

    // This matches only an item whose id is exactly "ncx" and has no media-type fallback, unlike
    // OpfDocument.Ncx.
    var opfManifestItem = Manifest(document).FirstOrDefault(x => x.Id == "ncx");
    return opfManifestItem?.Href;
  }

  public static IElement Package(IXmlDocument document)
  {
    return document.GetElementsByTagName("package").Single();
  }

  public static OpfManifestItem[] Manifest(IXmlDocument document)
  {
    // Single throws unless exactly one manifest element exists, and the same holds for spine
    // below.
    return Package(document)
       .GetElementsByTagName("manifest")
       .Single()
       .GetElementsByTagName("item")
       .Select(OpfManifestItem.Parse)
       .ToArray();
  }

  public static OpfSpineItem[] Spine(IXmlDocument document)
  {
    return Package(document)
       .GetElementsByTagName("spine")
       .Single()
       .GetElementsByTagName("itemref")
       .Select(OpfSpineItem.Parse)
       .ToArray();
  }

  public static OpfMetadata[] Metadata(IXmlDocument document)
  {
    // A missing metadata element yields an empty array rather than an exception.
    var metadataElement = Package(document).GetElementsByTagName("metadata").SingleOrDefault();
    if (metadataElement is null)
      return Array.Empty<OpfMetadata>();

    return All(metadataElement)
       .Select(x => { return Convert(x); })
       .ToArray();
  }

  internal static IEnumerable<IElement> All(IElement metadata)
  {
    // Children of the dc-metadata and x-metadata elements come first, followed by the direct
    // children of metadata.
    var dcMetadata = metadata.GetElementsByTagName("dc-metadata").SingleOrDefault();
    if (dcMetadata != null)
    {
      foreach (var e in dcMetadata.Children)
      {
        yield return e;
      }
    }

    var xMetadata = metadata.GetElementsByTagName("x-metadata").SingleOrDefault();
    if (xMetadata != null)
    {
      foreach (var e in xMetadata.Children)
      {
        yield return e;
      }
    }

    foreach (var e in metadata.Children)
    {
      yield return e;
    }
  }

  internal static OpfMetadata Convert(IElement e)
  {
    // A meta element maps to its name and content attributes, each empty when absent. Any other
    // element keeps its qualified tag name, such as dc:title, which Title matches by suffix.
    if (e.LocalName == "meta")
      return new(e.GetAttribute("name") ?? "", e.GetAttribute("content") ?? "");
    return new(e.TagName, e.TextContent);
  }
}
