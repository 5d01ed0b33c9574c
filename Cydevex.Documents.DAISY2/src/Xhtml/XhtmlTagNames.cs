/*
 * Holds element names in the XHTML namespace, each formed by lower-casing the property name. For
 * example, H1 gives "h1" and Div gives "div".
 */
using System.Xml.Linq;

namespace Cydevex.Documents.DAISY2.Xhtml;

public static class XhtmlTagNames
{
    /// <summary>
    /// Element lookups such as root.Element(Head) match namespace and local name together. An
    /// element created without this namespace would therefore not be found by those lookups.
    /// </summary>
    public static XNamespace XHtmlNameSpace { get; } = XNamespace.Get("http://www.w3.org/1999/xhtml");
    public static XName Html { get; } = XHtmlNameSpace.GetName(nameof(Html).ToLower());
    public static XName Head { get; } = XHtmlNameSpace.GetName(nameof(Head).ToLower());
    public static XName Title { get; } = XHtmlNameSpace.GetName(nameof(Title).ToLower());
    public static XName Meta { get; } = XHtmlNameSpace.GetName(nameof(Meta).ToLower());
    public static XName Link { get; } = XHtmlNameSpace.GetName(nameof(Link).ToLower());
    public static XName Body { get; } = XHtmlNameSpace.GetName(nameof(Body).ToLower());
    public static XName H1 { get; } = XHtmlNameSpace.GetName(nameof(H1).ToLower());
    public static XName H2 { get; } = XHtmlNameSpace.GetName(nameof(H2).ToLower());
    public static XName H3 { get; } = XHtmlNameSpace.GetName(nameof(H3).ToLower());
    public static XName H4 { get; } = XHtmlNameSpace.GetName(nameof(H4).ToLower());
    public static XName H5 { get; } = XHtmlNameSpace.GetName(nameof(H5).ToLower());
    public static XName H6 { get; } = XHtmlNameSpace.GetName(nameof(H6).ToLower());
    public static XName Div { get; } = XHtmlNameSpace.GetName(nameof(Div).ToLower());
    public static XName P { get; } = XHtmlNameSpace.GetName(nameof(P).ToLower());
    public static XName Span { get; } = XHtmlNameSpace.GetName(nameof(Span).ToLower());
    public static XName A { get; } = XHtmlNameSpace.GetName(nameof(A).ToLower());
    public static XName Br { get; } = XHtmlNameSpace.GetName(nameof(Br).ToLower());
    public static XName Table { get; } = XHtmlNameSpace.GetName(nameof(Table).ToLower());
    public static XName Caption { get; } = XHtmlNameSpace.GetName(nameof(Caption).ToLower());
    public static XName Th { get; } = XHtmlNameSpace.GetName(nameof(Th).ToLower());
    public static XName Tr { get; } = XHtmlNameSpace.GetName(nameof(Tr).ToLower());
    public static XName Td { get; } = XHtmlNameSpace.GetName(nameof(Td).ToLower());
}
