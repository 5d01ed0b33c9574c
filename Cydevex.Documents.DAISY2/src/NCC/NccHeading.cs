/*
 * Represents one heading entry of the NCC body: a level, an optional id and class, a link target
 * and display text. Parse reads an h1–h6 element that must contain exactly one anchor, and takes
 * the href and trimmed text from that anchor. ToXhtml writes the entry back as the matching hN
 * element, with the id and class attributes and either a linked or a plain name. ClassValues lists
 * the heading class strings, and nothing here checks Class against them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using Cydevex.Documents.DAISY2.Xhtml;

namespace Cydevex.Documents.DAISY2.NCC;

public sealed record NccHeading : INccNavigation
{
    public static class ClassValues
    {
        public static string Title { get; } = "title";
        public static string Jacket { get; } = "jacket";
        public static string Front { get; } = "front";
        public static string TitlePage { get; } = "title-page";
        public static string CopyrightPage { get; } = "copyright-page";
        public static string Acknowledgments { get; } = "acknowledgments";
        public static string Prolog { get; } = "prolog";
        public static string Introduction { get; } = "introduction";
        public static string Dedication { get; } = "dedication";
        public static string Foreword { get; } = "foreword";
        public static string Preface { get; } = "preface";
        public static string PrintToc { get; } = "print-toc";
        public static string Part { get; } = "part";
        public static string Chapter { get; } = "chapter";
        public static string Section { get; } = "section";
        public static string SubSection { get; } = "sub-section";
        public static string MinorHead { get; } = "minor-head";
        public static string Bibliography { get; } = "bibliography";
        public static string Glossary { get; } = "glossary";
        public static string Appendix { get; } = "appendix";
        public static string Index { get; } = "index";
        public static string IndexCategory { get; } = "index-category";
    }

    /// <summary>
    /// Leaves Level at 0, Name empty and the other properties null.
    /// </summary>
    public NccHeading(System.Uri? baseUri)
    {
        BaseUri = baseUri;
    }

    public NccHeading(System.Uri? baseUri, string? id, string? @class, string? href, string name, int level)
    {
        BaseUri = baseUri;
        Id = id;
        Class = @class;
        Href = href;
        Name = name;
        Level = level;
    }

    /// <summary>
    /// 0 stands for an unrecognised level, and ToXhtml writes it out as h1.
    /// </summary>
    public int Level { get; set; } = 0;

    /// <summary>
    /// Example: Level 3 gives h3, while Level 0 or 7 gives h1, so an unrecognised level comes back
    /// from a round trip as a level 1 heading.
    /// </summary>
    public XElement ToXhtml() =>
        new(Level switch
            {
                1 => XhtmlTagNames.H1,
                2 => XhtmlTagNames.H2,
                3 => XhtmlTagNames.H3,
                4 => XhtmlTagNames.H4,
                5 => XhtmlTagNames.H5,
                6 => XhtmlTagNames.H6,
                _ => XhtmlTagNames.H1
            },
            ToXhtmlFragment());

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
        }
        else
        {
            yield return new XText(Name);
        }
    }

    public static NccHeading Parse(IHtmlHeadingElement h)
    {
        string? id = h.Id;
        string? @class = h.ClassName;

        // Single throws InvalidOperationException unless the heading holds exactly one anchor
        // among all its descendants.
        IHtmlAnchorElement a = h.GetElementsByTagName(TagNames.A).OfType<IHtmlAnchorElement>().Single();

        string? href = a.GetAttribute("href");

        // Only the anchor's text is kept, so any heading text outside the anchor is lost.
        string name = a.TextContent.Trim();

        // Any local name other than h1 to h6 maps to level 0.
        int level = h.LocalName switch
        {
            "h1" => 1,
            "h2" => 2,
            "h3" => 3,
            "h4" => 4,
            "h5" => 5,
            "h6" => 6,
            _ => 0
        };

        NccHeading heading = new(new System.Uri(h.BaseUri!),id,@class,href,name,level);

        return heading;
    }
}
