/*
 * Reads XMP metadata from an XML document as name/value pairs. GetRdfElement finds the RDF
 * element, either as the root or as a direct child of an xmpmeta root. ReadMetadata then walks
 * each rdf:Description under it and yields every child element with its qualified name and text
 * value, lazily.
 */
using System.Xml.Linq;

namespace Cydevex.Documents.PDF;

public static class Xmp
{
    public static IEnumerable<XmpMetadata> ReadMetadata(XDocument document)
    {
        // A missing root or RDF element yields an empty sequence instead of throwing.
        if (GetRdfElement(document) is not { } descriptions)
        {
            yield break;
        }

        foreach (XElement d in GetDescription(descriptions))
        {
            foreach (XElement element in GetMetadataElement(d))
            {
                // Value joins all descendant text, so nested elements flatten into one string.
                yield return new XmpMetadata(element.Name, element.Value);
            }
        }
    }
    
    public static XElement? GetRdfElement(XDocument document)
    {
        if (document.Root is not { } root)
        {
            return null;
        }

        // Only local names are compared here, so a root in any namespace matches; the child lookup
        // below needs the full namespaced name.
        if (root.Name.LocalName == rdfElement.LocalName)
        {
            return root;
        }
        
        if (root.Name.LocalName == xmpMetaElement.LocalName && root.HasElements)
        {
            if (root.Element(rdfElement) is { } rdfFound)
            {
                return rdfFound;
            }
        }

        return null;
    }


    public static IEnumerable<XElement> GetDescription(XElement rdf) => rdf.Elements(descriptionElement);

    public static IEnumerable<XElement> GetMetadataElement(XElement description) => description.Elements();

    private static readonly XNamespace rdfNamespace = XNamespace.Get("http://www.w3.org/1999/02/22-rdf-syntax-ns#");
    private static readonly XNamespace adobeMetaNameSpace = XNamespace.Get("adobe:ns:meta/");

    private static readonly XName rdfElement = rdfNamespace.GetName("RDF");
    private static readonly XName descriptionElement = rdfNamespace.GetName("Description");
    
    private static readonly XName xmpMetaElement = adobeMetaNameSpace.GetName("xmpmeta");
}
