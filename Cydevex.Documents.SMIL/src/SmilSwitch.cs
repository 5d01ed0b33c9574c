/*
 * Models a switch element that implements both the sequence- and parallel-item interfaces. Only
 * its id is read and written, so the element's other attributes and its child elements are dropped
 * on a round trip.
 */
using System.Xml.Linq;
using AngleSharp.Dom;

namespace Cydevex.Documents.SMIL;

public sealed record SmilSwitch : ISmilSequenceItem, ISmilParallelItem
{
    public SmilSwitch(Uri baseUri)
    {
        BaseUri = baseUri;
    }

    public Uri BaseUri { get; set; }

    public string? Id { get; set; }

    public XElement ToXml(SmilCompatibility compatibility) =>
        new XElement("switch", ToAttributes().ToArray());

    private IEnumerable<object> ToAttributes()
    {
        if (Id is not null) yield return new XAttribute("id", Id);
    }

    public static SmilSwitch Parse(IElement element, SmilCompatibility compatibility) =>
        new SmilSwitch(new Uri(element.BaseUri))
        {
            Id = element.Id
        };
}
