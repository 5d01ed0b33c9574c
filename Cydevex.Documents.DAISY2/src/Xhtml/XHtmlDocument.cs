/*
 * Builds an empty XHTML 1.0 Transitional document and adds head or body sections on demand.
 */
using Cydevex.Extensions.Languages;
using System.Text;
using System.Xml.Linq;
using AngleSharp.Dom;

namespace Cydevex.Documents.DAISY2.Xhtml;

public static class XHtmlDocument
{
    /// <summary>
    /// The root gets an explicit xmlns attribute matching the namespace already carried by
    /// XhtmlTagNames.Html, plus a lang taken from the language code.
    /// </summary>
    public static XDocument Create(LanguageTag languageTag) =>
    new(XDeclaration, XDocumentType,
        new XElement(XhtmlTagNames.Html,
            new XAttribute("xmlns", "http://www.w3.org/1999/xhtml"),
            new XAttribute(AttributeNames.Lang, languageTag.Language.Code)));

    /// <summary>
    /// An existing head is reused. A missing one is appended at the end of the root, so calling
    /// EnsureBody first would place the head after the body.
    /// </summary>
    public static XElement EnsureHead(this XDocument document)
    {
        var root = document.Root!;
        var head = root.Element(XhtmlTagNames.Head);
        if (head is not null)
            return head;

        var newElement = new XElement(XhtmlTagNames.Head);
        root.Add(newElement);
        return newElement;
    }

    /// <summary>
    /// Same pattern as EnsureHead: an existing body is returned, otherwise a new one is appended
    /// after any existing children.
    /// </summary>
    public static XElement EnsureBody(this XDocument document)
    {
        var root = document.Root!;
        var head = root.Element(XhtmlTagNames.Body);
        if (head is not null)
            return head;

        var newElement = new XElement(XhtmlTagNames.Body);
        root.Add(newElement);
        return newElement;
    }

    public static XDeclaration XDeclaration { get; } = new("1.0", Encoding.UTF8.WebName, null);
    public static XDocumentType XDocumentType { get; } = new("html", "-//W3C//DTD XHTML 1.0 Transitional//EN", "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd", null);
}
