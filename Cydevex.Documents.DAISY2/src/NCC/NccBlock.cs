/*
 * Models one NCC div entry. Parse reads the id, the class, the href of the single anchor and the
 * trimmed text from an AngleSharp div. ToXhtml writes them back as an XHTML div, whose attributes
 * and content MakeContent yields lazily.
 */
using AngleSharp.Dom;
using System.Xml.Linq;

namespace Cydevex.Documents.DAISY2.NCC;

public sealed record NccBlock : INccNavigation
{
    public static class ClassValues
    {
        public static string Group { get; } = "group";
    }

    public NccBlock(Uri baseUri, string? id, string? @class, string? href, string? name)
    {
        BaseUri = baseUri;
        Id = id;
        Class = @class;
        Href = href;
        Name = name;
    }

    public Uri BaseUri { get; set; }
    public string? Id { get; set; }
    public string? Class { get; set; }
    public string? Href { get; set; }
    public string? Name { get; set; } = "";

    public XElement ToXhtml() => new(Xhtml.XhtmlTagNames.Div, this.MakeContent());

    private IEnumerable<XObject> MakeContent()
    {
        if (Id is not null)
            yield return new XAttribute(Xhtml.XhtmlAttributeNames.Id, Id);

        if (Class is not null)
            yield return new XAttribute(Xhtml.XhtmlAttributeNames.Class, Class);

        // A link is emitted only when Href is set; otherwise Name becomes bare text inside the
        // div.
        if (Href is not null)
            yield return new XElement(
                Xhtml.XhtmlTagNames.A,
                new XAttribute(Xhtml.XhtmlAttributeNames.Href, Href),
                Name);
        else
            yield return new XText(Name);
    }


    public static INccNavigation Parse(AngleSharp.Html.Dom.IHtmlDivElement div)
    {
        var id = div.Id;
        var @class = div.ClassName;
        // Single throws unless the div holds exactly one anchor, so parsing a div with no link, or
        // with two links, fails instead of producing a block.
        var href = div.GetElementsByTagName(TagNames.A).OfType<AngleSharp.Html.Dom.IHtmlAnchorElement>().Single().GetAttribute("href");
        // The name is the whole div text, including the anchor text, with outer whitespace
        // trimmed.
        var name = div.TextContent.Trim();
        return new NccBlock(new Uri(div.BaseUri), id, @class, href, name);
    }
}
