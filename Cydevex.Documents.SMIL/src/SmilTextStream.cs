/*
 * Represents a textstream media clip: the common media attributes plus clip begin and end values,
 * whose attribute names depend on the compatibility setting. Parse and ToXml both ask
 * SmilCompatibilityHelper for those names, so reading and writing with the same setting use the
 * same names.
 */
using System.Xml.Linq;
using AngleSharp.Dom;

namespace Cydevex.Documents.SMIL;

public sealed record SmilTextStream : ISmilSequenceItem, ISmilParallelItem, ISmilMediaObject, ISmilMediaClip
{
    /// <summary>
    /// Unlike SmilText, type comes before title here, and Parse relies on this order.
    /// </summary>
    public SmilTextStream(Uri baseUri, string id, string src, string type, string title, string alt, string clipBegin, string clipEnd)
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

    public Uri BaseUri { get; set; }

    public string? Id { get; set; }

    /// <summary>
    /// XElement flattens the attribute array and ignores null content, so the clip attributes come
    /// after the common ones and appear only when set.
    /// </summary>
    public XElement ToXml(SmilCompatibility compatibility) =>
        new XElement("textstream", ToAttributes().ToArray(),
                     ClipBegin is null ? null : new XAttribute(SmilCompatibilityHelper.ClipBegin(compatibility), ClipBegin),
                     ClipEnd is null ? null : new XAttribute(SmilCompatibilityHelper.ClipEnd(compatibility), ClipEnd));

    private IEnumerable<object> ToAttributes()
    {
        if (Id is not null) yield return new XAttribute("id", Id);
        if (Src is not null) yield return new XAttribute("src", Src);
        if (Type is not null) yield return new XAttribute("type", Type);
        if (Title is not null) yield return new XAttribute("title", Title);
        if (Alt is not null) yield return new XAttribute("alt", Alt);
    }

    public static SmilTextStream Parse(IElement element, SmilCompatibility compatibility) =>
        new SmilTextStream(new Uri(element.BaseUri),
                           element.GetAttribute("id"),
                           element.GetAttribute("src"),
                           element.GetAttribute("type"),
                           element.GetAttribute("title"),
                           element.GetAttribute("alt"),
                           element.GetAttribute(SmilCompatibilityHelper.ClipBegin(compatibility)),
                           element.GetAttribute(SmilCompatibilityHelper.ClipEnd(compatibility)));
}
