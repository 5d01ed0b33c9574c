/*
 * Extension accessors that read and set id and class attributes on XHTML elements.
 */
using System.Xml.Linq;

namespace Cydevex.Documents.DAISY2.Xhtml;

public static class XHtmlElementExtension
{
    public static string? Id(this XElement e) =>
        e.Attribute(XhtmlAttributeNames.Id)?.Value;

    public static void Id(this XElement e, string v) =>
        e.SetAttributeValue(XhtmlAttributeNames.Id, v);

    public static string? Class(this XElement e) =>
        e.Attribute(XhtmlAttributeNames.Class)?.Value;

    public static void Class(this XElement e, string v) =>
        e.SetAttributeValue(XhtmlAttributeNames.Class, v);

    /// <summary>
    /// Returns the first direct child named c, or appends an empty one at the end of e and returns
    /// it.
    /// </summary>
    static XElement EnsureChild(this XElement e, XName c)
    {
        var child = e.Element(c);
        if (child is not null)
            return child!;
        var newChild = new XElement(c);
        e.Add(newChild);
        return newChild;
    }
}
