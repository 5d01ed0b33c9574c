using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using Cydevex.Documents.DataModel.Metadata;
using Cydevex.Documents.Metadata.CoreProperties;
using Cydevex.Documents.Metadata.DC;

namespace Cydevex.Documents.OpenXml;

public static class CoreFilePropertiesPartExtension
{
    /// <summary>
    /// Reads the core properties (docProps/core.xml). Dublin Core is tried first, so an element
    /// both factories accept becomes DublinCore; elements neither accepts are dropped.
    /// </summary>
    public static IEnumerable<IMetadata> ReadProperties(this CoreFilePropertiesPart part)
    {
        using var stream = part.GetStream();
        var root = XDocument.Load(stream).Root;
        if (root is null) return [];
        return root.Elements()
            .Select(e => (IMetadata?)DublinCore.Create(e) ?? CoreProperty.Create(e))
            .OfType<IMetadata>()
            .ToArray();
    }
}
