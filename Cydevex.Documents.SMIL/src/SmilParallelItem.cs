/*
 * Rebuilds any child element whose name matches no specific type, keeping only its tag name, base
 * URI and id. Parse reads just the id attribute, and ToXml writes back just that attribute, so
 * other attributes and child elements are not kept.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using AngleSharp.Dom;
using System.Xml.Linq;

namespace Cydevex.Documents.SMIL;
public sealed record SmilParallelItem(string TagName, Uri BaseUri) : ISmilParallelItem
{
    public Uri BaseUri { get; set; } = BaseUri;

    public string? Id { get; set; }

    public XElement ToXml(SmilCompatibility compatibility)
    {
        return new XElement(TagName, [.. CreateAttributes()]);
    }

    public static SmilParallelItem Parse(IElement element, SmilCompatibility compatibility)
    {
        SmilParallelItem result = new(element.LocalName, new Uri(element.BaseUri))
        {
            Id = element.Id
        };
        return result;
    }

    /// <summary>
    /// Yields the id attribute only when it is non-null, so ToXml gives a bare element when there
    /// is no id.
    /// </summary>
    private IEnumerable<object> CreateAttributes()
    {
        if (Id != null) yield return new XAttribute("id", Id);
    }
}
