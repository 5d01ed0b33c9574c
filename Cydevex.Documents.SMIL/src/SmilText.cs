/*
 * Represents a text media reference with id, src, title, type and alt attributes. Parse reads it
 * from an AngleSharp element, and ToXml writes it back as a text XElement.
 */
using System.Xml.Linq;
using AngleSharp.Dom;

namespace Cydevex.Documents.SMIL;

public sealed record SmilText : ISmilSequenceItem, ISmilParallelItem, ISmilMediaObject
{
    public SmilText(Uri baseUri)
    {
        BaseUri = baseUri;
    }

    /// <summary>
    /// The parameter order is id, src, title, type, alt, and Parse passes its arguments in this
    /// same order.
    /// </summary>
    public SmilText(Uri baseUri, string id, string src, string title, string type, string alt)
    {
        BaseUri = baseUri;
        Id = id;
        Src = src;
        Title = title;
        Type = type;
        Alt = alt;
    }

    public string? Alt { get; set; }

    public string? Src { get; set; }

    public string? Title { get; set; }

    public string? Type { get; set; }

    public Uri BaseUri { get; set; }

    public string? Id { get; set; }

    public XElement ToXml(SmilCompatibility compatibility) =>
        new XElement("text", ToAttributes().ToArray());

    /// <summary>
    /// Absent attributes arrive as null from Parse and are skipped here, so a missing attribute is
    /// never written as an empty one. Output order is id, src, type, title, alt.
    /// </summary>
    private IEnumerable<object> ToAttributes()
    {
        if (Id is not null) yield return new XAttribute("id", Id);
        if (Src is not null) yield return new XAttribute("src", Src);
        if (Type is not null) yield return new XAttribute("type", Type);
        if (Title is not null) yield return new XAttribute("title", Title);
        if (Alt is not null) yield return new XAttribute("alt", Alt);
    }

    public static SmilText Parse(IElement element, SmilCompatibility compatibility) =>
        new SmilText(new Uri(element.BaseUri),
                     element.GetAttribute("id"),
                     element.GetAttribute("src"),
                     element.GetAttribute("title"),
                     element.GetAttribute("type"),
                     element.GetAttribute("alt"));
}
