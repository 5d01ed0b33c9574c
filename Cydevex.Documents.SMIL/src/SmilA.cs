/*
 * Models a SMIL link element: Parse builds it from a parsed DOM element and ToXml writes it back
 * as an XElement named a, emitting only the attributes that are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AngleSharp.Dom;
using AngleSharp.Xml;

namespace Cydevex.Documents.SMIL;

public sealed record SmilA : ISmilSequenceItem, ISmilParallelItem
{
    /// <summary>
    /// Creates a SmilA element.
    /// </summary>
    /// <param name="href">An URI to a source document.</param>
    /// <param name="show">Indicates how the linked resource behaves when activated.</param>
    public SmilA(Uri baseUri, string id, string href, string show, string title)
    {
        BaseUri = baseUri;
        Id = id;
        Href = href;
        Show = show;
        Title = title;
    }

    public string Href { get; set; }
    /// <summary>
    /// The constructor always assigns Show, so this initializer is replaced by whatever value the
    /// caller passes.
    /// </summary>
    public string Show { get; set; } = "replace";
    public string Title { get; set; }
    public Uri BaseUri { get; set; }
    public string Id { get; set; }

    public XElement ToXml(SmilCompatibility compatibility)
    {
        return new XElement("a", MakeAttributes().ToArray());
        
        IEnumerable<object> MakeAttributes()
        {
            if (Id != null)
                yield return new XAttribute("id", Id);
            if (Href != null)
                yield return new XAttribute("href", Href);
            // Unlike the other attributes, show is written without a null check.
            yield return new XAttribute("show", Show);
            if (Title != null)
                yield return new XAttribute("title", Title);
        }
    }
    
    public static SmilA Parse(IElement element, SmilCompatibility compatibility)
    {
        // A missing show attribute becomes replace, and element.BaseUri must parse as an absolute
        // URI for new Uri to succeed.
        return new SmilA(new Uri(element.BaseUri), element.GetAttribute("id"), element.GetAttribute("href"),
            element.GetAttribute("show") ?? "replace", element.GetAttribute("title"));
    }
}
