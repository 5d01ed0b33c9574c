/*
 * Holds a generated XHTML element, its child container and its fragment URI.
 */
using System.Xml.Linq;

namespace Cydevex.JukeDoX4.Exports.Daisy.Generator.Text;

public sealed record Daisy2XhtmlElementModel(XElement RootElement, XElement ChildrenContainer, Uri BaseUri, string Id)
{
    public Uri Uri => new(BaseUri, "#" + Id);
}
