/*
 * Models a SMIL video element and converts it between an AngleSharp DOM element and an XElement.
 * Parse passes each attribute into the constructor, and ToXml writes back only the properties that
 * are not null, so an absent attribute stays absent. Both directions get the clip attribute names
 * from SmilCompatibilityHelper for the given compatibility. Reading and writing with the same
 * compatibility therefore keeps those names matched.
 */
using System.Xml.Linq;
using Cydevex.Documents.SMIL.Ver1;

namespace Cydevex.Documents.SMIL;

public sealed record SmilVideo : ISmilSequenceItem, ISmilParallelItem, ISmilMediaObject, ISmilMediaClip
{
    public SmilVideo(Uri? baseUri, string? id, string? src, string? type, string? title, string? alt, string? clipBegin, string? clipEnd)
    {
        BaseUri = baseUri;
        Id = id;
        Src = src;
        Type = type;
        Title = title;
        Alt = alt;
        ClipBegin = clipBegin;
        ClipEnd = clipEnd;
    }

    public string? ClipBegin { get; set; }
    public string? ClipEnd { get; set; }
    public string? Alt { get; set; }
    public string? Src { get; set; }
    public string? Title { get; set; }
    public string? Type { get; set; }
    public Uri? BaseUri { get; set; }
    public string? Id { get; set; }

    public XElement ToXml(SmilCompatibility compatibility) => new (
        "video",
        BuildAttributes(compatibility).ToArray()
    );

    /// <summary>
    /// Yields attributes lazily in a fixed order: id, src, type, title, alt, then the two clip
    /// times. BaseUri is not written as an attribute.
    /// </summary>
    private IEnumerable<object> BuildAttributes(SmilCompatibility compatibility)
    {
        if (Id != null) yield return new XAttribute("id", Id);
        if (Src != null) yield return new XAttribute("src", Src);
        if (Type != null) yield return new XAttribute("type", Type);
        if (Title != null) yield return new XAttribute("title", Title);
        if (Alt != null) yield return new XAttribute("alt", Alt);
        if (ClipBegin != null) yield return new XAttribute(SmilCompatibilityHelper.ClipBegin(compatibility), ClipBegin);
        if (ClipEnd != null) yield return new XAttribute(SmilCompatibilityHelper.ClipEnd(compatibility), ClipEnd);
    }

    /// <summary>
    /// AngleSharp's GetAttribute returns null for a missing attribute, which leaves that property
    /// null. The Uri constructor needs an absolute URI string.
    /// </summary>
    public static SmilVideo Parse(AngleSharp.Dom.IElement element, SmilCompatibility compatibility) => new (
        new Uri(element.BaseUri),
        element.GetAttribute("id"),
        element.GetAttribute("src"),
        element.GetAttribute("type"),
        element.GetAttribute("title"),
        element.GetAttribute("alt"),
        element.GetAttribute(SmilCompatibilityHelper.ClipBegin(compatibility)),
        element.GetAttribute(SmilCompatibilityHelper.ClipEnd(compatibility))
    );
}
