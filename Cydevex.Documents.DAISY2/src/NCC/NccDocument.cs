/*
 * Models an NCC document as a base URI, a language, head metadata and body navigation, and
 * converts it both ways. Parse reads the root lang attribute and hands the head and body to the
 * parsers of their collections. ToXhtml wraps the XHTML output of those collections in html, head
 * and body elements under an XHTML 1.0 Transitional doctype.
 */
using Cydevex.Extensions.Languages;
using System.Xml.Linq;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using Cydevex.Documents.DAISY2.Xhtml;
using Cydevex.Extensions.Text;

namespace Cydevex.Documents.DAISY2.NCC;

public sealed record NccDocument(System.Uri? BaseUri, LanguageTag Language, NccHeadItemCollection Metadata, NccBodyItemCollection Navigation)
{
    /// <summary>
    /// Starts with empty metadata and navigation collections, ready for items to be added.
    /// </summary>
    public NccDocument(System.Uri? baseUri, LanguageTag languageTag) : this(baseUri, languageTag, new(), new())
    {
    }

    public XDocument ToXhtml()
    {
        // LINQ to XML skips null content, so a null Language leaves out the lang attribute.
        XDocument document = new(
            new XDeclaration("1.0","UTF-8","no"),
            new XDocumentType("html", "-//W3C//DTD XHTML 1.0 Transitional//EN", "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd", null),
            new XElement(XhtmlTagNames.Html,
                new XAttribute("xmlns", "http://www.w3.org/1999/xhtml"),
                (Language is not null) ? new XAttribute(AngleSharp.Dom.AttributeNames.Lang, Language.Language.Code) : null,
                new XElement(XhtmlTagNames.Head, Metadata.ToXhtml()),
                new XElement(XhtmlTagNames.Body, Navigation.ToXhtml())));

        return document;
    }

    public static NccDocument Parse(IHtmlDocument html)
    {
        string? lang = html.DocumentElement.GetAttribute(AngleSharp.Dom.AttributeNames.Lang);

        // A missing, empty or whitespace-only lang attribute gives a null language and is never
        // passed to LanguageTag.Parse.
        LanguageTag? language = lang.IsNotNullOrWhiteSpace() ? LanguageTag.Parse(lang) : null;

        return new NccDocument(new System.Uri(html.BaseUri!),
            language,
            NccHeadItemCollection.Parse(html.Head),
            NccBodyItemCollection.Parse(html.Body));
    }


}
