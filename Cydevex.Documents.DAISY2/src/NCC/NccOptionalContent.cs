/*
 * Represents an NCC body span that marks optional content with the sidebar, optional-prodnote,
 * noteref or group class. IsOptionalContent decides from the span's class whether a span belongs
 * here. Parse builds the entry from the span's id and class, the href of its single anchor and the
 * span's whole trimmed text. ToXhtml writes it back as a span holding either a linked or a plain
 * name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using Cydevex.Documents.DAISY2.Xhtml;

namespace Cydevex.Documents.DAISY2.NCC;

public sealed record NccOptionalContent : INccNavigation
{
    public static class ClassValues
    {
        public static string SideBar { get; } = "sidebar";
        public static string OptionalProdnote { get; } = "optional-prodnote";
        public static string NoteRef { get; } = "noteref";
        public static string Group { get; } = "group";
    }

    public NccOptionalContent(
        System.Uri? baseUri,
        string?     id,
        string?     @class,
        string?     href,
        string      name)
    {
        BaseUri = baseUri;
        Id = id;
        Class = @class;
        Href = href;
        Name = name;
    }

    public XElement ToXhtml() => new(XhtmlTagNames.Span, ToXhtmlFragment());

    public System.Uri? BaseUri { get; set; }

    public string? Id { get; set; }

    public string? Class { get; set; }

    public string? Href { get; set; }

    public string Name { get; set; } = "";

    /// <summary>
    /// With a null Href, the name is written as plain text instead of being wrapped in an anchor.
    /// </summary>
    private IEnumerable<XObject> ToXhtmlFragment()
    {
        if (Id is not null)
        {
            yield return new XAttribute(XhtmlAttributeNames.Id, Id);
        }

        if (Class is not null)
        {
            yield return new XAttribute(XhtmlAttributeNames.Class, Class);
        }

        if (Href is not null)
        {
            yield return new XElement(XhtmlTagNames.A,
                new XAttribute(XhtmlAttributeNames.Href, Href),
                Name);
        } else
        {
            yield return new XText(Name);
        }
    }

    /// <summary>
    /// Compares the whole class attribute as one exact, case-sensitive string, so a span with class
    /// "sidebar page" returns false. The literals repeat the ClassValues strings.
    /// </summary>
    public static bool IsOptionalContent(IHtmlSpanElement spanElement) =>
        spanElement.ClassName switch
        {
            "sidebar"           => true,
            "optional-prodnote" => true,
            "noteref"           => true,
            "group"             => true,
            _                   => false
        };

    /// <summary>
    /// The return type is the interface, but the value returned is always an NccOptionalContent.
    /// </summary>
    public static INccNavigation Parse(IHtmlSpanElement span)
    {
        string? id = span.Id;
        string? @class = span.ClassName;

        // Single throws InvalidOperationException unless the span holds exactly one anchor among
        // all its descendants.
        var a = span.GetElementsByTagName(TagNames.A).OfType<IHtmlAnchorElement>().Single();

        string? href = a.GetAttribute("href");

        // The name comes from the whole span's text rather than from the anchor's, so text outside
        // the anchor is kept.
        string name = span.TextContent.Trim();

        NccOptionalContent optionalContent = new(new System.Uri(span.BaseUri!), id, @class, href, name);

        return optionalContent;
    }
}
