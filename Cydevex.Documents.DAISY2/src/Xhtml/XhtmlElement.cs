/*
 * Factory helpers for common head elements: a content-type meta with charset, a title and a
 * stylesheet link.
 */
using System.Xml.Linq;

namespace Cydevex.Documents.DAISY2.Xhtml;

public static class XHtmlElement
{
    public static XElement MetaCharset(string charset) => new(
        XhtmlTagNames.Meta,
        new XAttribute(XhtmlAttributeNames.HttpEquiv, "Content-type"),
        new XAttribute(XhtmlAttributeNames.Content, "text/html"),
        new XAttribute(XhtmlAttributeNames.Charset, charset));

    public static XElement Title(string title) => new(XhtmlTagNames.Title, title);

    public static XElement CssLink(string href) => new(
        XhtmlTagNames.Link,
        new XAttribute(XhtmlAttributeNames.Rel, "stylesheet"),
        new XAttribute(XhtmlAttributeNames.Type, "text/css"),
        new XAttribute(XhtmlAttributeNames.Href, href));
}
