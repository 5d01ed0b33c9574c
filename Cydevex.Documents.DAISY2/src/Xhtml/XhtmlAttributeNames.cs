/*
 * Holds attribute names for XHTML output. They are placed in no namespace, because unprefixed XML
 * attributes do not inherit the element's default namespace.
 */
using System.Xml.Linq;

namespace Cydevex.Documents.DAISY2.Xhtml;

public static class XhtmlAttributeNames
{
    public static XNamespace XHtmlNameSpace { get; } = XNamespace.None;
    /// <summary>
    /// Each name is the property name lower-cased, for example Id gives "id".
    /// </summary>
    public static XName Id { get; } = XHtmlNameSpace.GetName(nameof(Id).ToLower());
    public static XName Class { get; } = XHtmlNameSpace.GetName(nameof(Class).ToLower());
    public static XName Style { get; } = XHtmlNameSpace.GetName(nameof(Style).ToLower());
    /// <summary>
    /// Written out literally because the hyphen in "http-equiv" cannot appear in a property name.
    /// </summary>
    public static XName HttpEquiv { get; } = XHtmlNameSpace.GetName("http-equiv");
    public static XName Name { get; } = XHtmlNameSpace.GetName(nameof(Name).ToLower());
    public static XName Charset { get; } = XHtmlNameSpace.GetName(nameof(Charset).ToLower());
    public static XName Content { get; } = XHtmlNameSpace.GetName(nameof(Content).ToLower());
    public static XName Scheme { get; } = XHtmlNameSpace.GetName(nameof(Scheme).ToLower());
    public static XName Property { get; } = XHtmlNameSpace.GetName(nameof(Property).ToLower());
    public static XName Href { get; } = XHtmlNameSpace.GetName(nameof(Href).ToLower());
    public static XName Rel { get; } = XHtmlNameSpace.GetName(nameof(Rel).ToLower());
    public static XName Type { get; } = XHtmlNameSpace.GetName(nameof(Type).ToLower());
}
