/*
 * Stands in for any sequence child with no dedicated type, keeping the element's local name and id
 * so it is written back under the same tag, with only an id attribute.
 */
using System.Xml.Linq;
using AngleSharp.Dom;

namespace Cydevex.Documents.SMIL;

public sealed record SmilSequenceItem : ISmilSequenceItem
{
    public SmilSequenceItem(string tagName, Uri baseUri)
    {
        BaseUri = baseUri;
        TagName = tagName;
    }

    public string TagName { get; }

    public Uri BaseUri { get; set; }

    public string? Id { get; set; }

    public XElement ToXml(SmilCompatibility compatibility) =>
        new XElement(TagName, ToAttributes().ToArray());

    private IEnumerable<object> ToAttributes()
    {
        if (Id is not null) yield return new XAttribute("id", Id);
    }

    /// <summary>
    /// Throws if the element's base URI string is not an absolute URI.
    /// </summary>
    public static SmilSequenceItem Parse(IElement element, SmilCompatibility compatibility) =>
        new SmilSequenceItem(element.LocalName, new Uri(element.BaseUri))
        {
            Id = element.Id
        };
}
