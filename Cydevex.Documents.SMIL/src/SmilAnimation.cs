/*
 * Represents a SMIL animation element with an optional clip range, converting between a parsed DOM
 * element and an XElement. Both directions take a SmilCompatibility that decides how the clip
 * attributes are spelled, so a value written with one setting reads back only under a setting with
 * the same spelling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AngleSharp.Dom;
using AngleSharp.Xml;

namespace Cydevex.Documents.SMIL;

public sealed record SmilAnimation : ISmilSequenceItem, ISmilParallelItem, ISmilMediaObject, ISmilMediaClip
{
    public SmilAnimation(
        Uri baseUri,
        string id,
        string src,
        string type,
        string title,
        string alt,
        string clipBegin,
        string clipEnd)
    {
        BaseUri = baseUri;
        Id = id;
        Alt = alt;
        Src = src;
        Title = title;
        Type = type;
        ClipBegin = clipBegin;
        ClipEnd = clipEnd;
    }

    public string ClipBegin { get; set; }
    public string ClipEnd { get; set; }
    public string Alt { get; set; }
    public string Src { get; set; }
    public string Title { get; set; }
    public string Type { get; set; }
    public Uri BaseUri { get; set; }
    public string Id { get; set; }

    /// <inheritdoc/>
    public XElement ToXml(SmilCompatibility compatibility)
    {
        return new XElement("animation", MakeAttributes().ToArray());
        
        // Attributes come out in a fixed order, and any property left null is omitted.
        IEnumerable<object> MakeAttributes()
        {
            if (Id != null)
                yield return new XAttribute("id", Id);
            if (Src != null)
                yield return new XAttribute("src", Src);
            if (Type != null)
                yield return new XAttribute("type", Type);
            if (Title != null)
                yield return new XAttribute("title", Title);
            if (Alt != null)
                yield return new XAttribute("alt", Alt);
            // The attribute name follows the compatibility setting, for example clip-begin for
            // Smil1 and clipBegin for Smil2.
            if (ClipBegin != null)
                yield return new XAttribute(compatibility.ClipBegin(), ClipBegin);
            if (ClipEnd != null)
                yield return new XAttribute(compatibility.ClipEnd(), ClipEnd);
        }
    }
    
    public static SmilAnimation Parse(IElement element, SmilCompatibility compatibility)
    {
        // The id comes from element.Id rather than GetAttribute; clip values are looked up under
        // the compatibility spelling, so clipBegin in a document read as Smil1 leaves ClipBegin
        // null.
        return new SmilAnimation(new Uri(element.BaseUri), element.Id, element.GetAttribute("src"),
            element.GetAttribute("type"), element.GetAttribute("title"), element.GetAttribute("alt"),
            element.GetAttribute(compatibility.ClipBegin()),
            element.GetAttribute(compatibility.ClipEnd()));
    }
}
