/*
 * Holds the namespaces and the fifteen element names of the Dublin Core element set that
 * DublinCore.Create matches against.
 */
using System.Xml.Linq;

namespace Cydevex.Documents.Metadata.DC;

internal static class Scheme
{
    /// <summary>
    /// Static initializers run in textual order, so both namespaces must stay above the names built
    /// from them. If moved below, GetName would run on null and the type initializer would fail.
    /// </summary>
    public static readonly XNamespace dc = XNamespace.Get("http://purl.org/dc/elements/1.1/");
    public static readonly XNamespace dcmitype = XNamespace.Get("http://purl.org/dc/dcmitype/");
    
    /// <summary>
    /// Local names are case-sensitive, so an element spelled "Contributor" does not match.
    /// </summary>
    public static readonly XName contributor = dc.GetName("contributor");
    public static readonly XName coverage = dc.GetName("coverage");
    public static readonly XName creator = dc.GetName("creator");
    public static readonly XName date = dc.GetName("date");
    public static readonly XName description = dc.GetName("description");
    public static readonly XName format = dc.GetName("format");
    public static readonly XName identifier = dc.GetName("identifier");
    public static readonly XName language = dc.GetName("language");
    public static readonly XName publisher = dc.GetName("publisher");
    public static readonly XName relation = dc.GetName("relation");
    public static readonly XName rights = dc.GetName("rights");
    public static readonly XName source = dc.GetName("source");
    public static readonly XName subject = dc.GetName("subject");
    public static readonly XName title = dc.GetName("title");
    public static readonly XName type = dc.GetName("type");
}
