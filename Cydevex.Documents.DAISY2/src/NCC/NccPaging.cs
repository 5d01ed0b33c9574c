using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using System.Xml.Linq;
using Cydevex.Documents.DAISY2.Xhtml;
using System.Text.Json.Serialization;

namespace Cydevex.Documents.DAISY2.NCC;

/// <summary>
/// ページ番号
/// </summary>
public sealed record NccPaging(Uri BaseUri, string Id, string Class, string Href, string Name) : INccNavigation, IXhtmlSerializer
{
    /// <summary>
    /// Writes the page number as a span; the attributes and link appear only for members that are
    /// set.
    /// </summary>
    public XElement ToXhtml()
    {
        return new XElement(XhtmlTagNames.Span, ToXObject());
    }

    private IEnumerable<XObject> ToXObject()
    {
        if (Id is not null)
        {
            yield return new XAttribute(XhtmlAttributeNames.Id, Id);
        }
        if (Class is not null)
        {
            yield return new XAttribute(XhtmlAttributeNames.Class, Class);
        }
        // With no Href, the name is written as bare text inside the span rather than as a link.
        if (Href is not null)
        {
            yield return new XElement(XhtmlTagNames.A, new XAttribute(XhtmlAttributeNames.Href, Href), Name);
        }
        else
        {
            yield return new XText(Name);
        }
    }

    /// <summary>
    /// CSSクラス名
    /// </summary>
    public static class ClassValues
    {
        /// <summary>
        /// ページ種別: 前付
        /// </summary>
        public static string PageFront { get; } = "page-front";

        /// <summary>
        /// ページ種別: 本文
        /// </summary>
        public static string PageNormal { get; } = "page-normal";

        /// <summary>
        /// ページ種別: ドキュメントにこれ以外の独自ページ番号を含めていい。
        /// </summary>
        public static string PageSpacial { get; } = "page-special";
    }

    /// <summary>
    /// Indicates whether the specified HTML span element is a page element.
    /// </summary>
    /// <param name="span">The HTML span element to check.</param>
    /// <returns>True if the span element is a page element, otherwise false.</returns>
    public static bool IsPaging(IHtmlSpanElement span)
    {
        // Only an exact class string matches, so a span with several classes such as "page-normal
        // x" is not a page. These literals repeat ClassValues and must be kept in step with it.
        return span.ClassName switch
        {
            "page-front" => true,
            "page-normal" => true,
            "page-special" => true,
            _ => false,
        };
    }

    /// <summary>
    /// Parses an IHtmlSpanElement and returns the corresponding INccNavigation object.
    /// </summary>
    /// <param name="span">The IHtmlSpanElement to parse.</param>
    /// <returns>The INccNavigation object representing the parsed span element.</returns>
    public static INccNavigation Parse(IHtmlSpanElement span)
    {
        string id = span.Id!;
        string @class = span.ClassName!;
        // Single() throws unless the span holds exactly one anchor. The Uri constructor below
        // throws if the span's base URI is not absolute.
        string href = span.GetElementsByTagName(TagNames.A).OfType<IHtmlAnchorElement>().Single().GetAttribute("href")!;
        // The name is taken from all text in the span, with nested markup flattened.
        string name = span.TextContent.Trim();
        return new NccPaging(new Uri(span.BaseUri), id, @class, href, name);
    }
}
