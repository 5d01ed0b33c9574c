/*
 * Represents a SMIL audio clip and converts it between a parsed DOM element and an XElement named
 * audio. Parse and ToXml agree on attribute names except the clip pair, whose names come from
 * SmilCompatibility, so reading and writing must use settings with the same spelling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AngleSharp.Dom;
using AngleSharp.Xml;

namespace Cydevex.Documents.SMIL;

public sealed record SmilAudio : ISmilSequenceItem, ISmilParallelItem, ISmilMediaObject, ISmilMediaClip
{
    /// <summary>
    /// Creates an audio clip with only a base URI; every other property starts null and is left out
    /// of ToXml until set.
    /// </summary>
    public SmilAudio(Uri baseUri) : this(baseUri, null, null, null, null, null, null, null)
    {
    }

    public SmilAudio(Uri baseUri, string id, string src, string type, string title, string alt,
        string clipBegin, string clipEnd)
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
        return new XElement("audio", MakeAttributes().ToArray());
        
        IEnumerable<object> MakeAttributes()
        {
            // Each attribute is emitted only when its property is non-null, in the order id, src,
            // type, title, alt, then the clip range.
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
            if (ClipBegin != null)
                yield return new XAttribute(compatibility.ClipBegin(), ClipBegin);
            if (ClipEnd != null)
                yield return new XAttribute(compatibility.ClipEnd(), ClipEnd);
        }
    }
    
    public static SmilAudio Parse(IElement element, SmilCompatibility compatibility)
    {
        // new Uri throws when element.BaseUri is not an absolute URI string; absent attributes
        // come back null and stay unset.
        return new SmilAudio(new Uri(element.BaseUri), element.GetAttribute("id"), element.GetAttribute("src"), element.GetAttribute("type"),
            element.GetAttribute("title"), element.GetAttribute("alt"), element.GetAttribute(compatibility.ClipBegin()), 
            element.GetAttribute(compatibility.ClipEnd()));
    }
}
