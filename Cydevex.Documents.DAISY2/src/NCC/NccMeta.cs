/*
 * Holds one meta element of the NCC head as six attribute strings, any of which may be null, and
 * round-trips it. Parse copies the attributes from an AngleSharp element, and ToXhtml writes back
 * only the attributes that are set, in a fixed order. Through IMetadata the element is seen as a
 * single name and value pair.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using AngleSharp.Dom;
using Cydevex.Documents.DAISY2.Xhtml;
using Cydevex.Documents.DataModel.Metadata;
using Cydevex.Extensions.Text;

namespace Cydevex.Documents.DAISY2.NCC;

public sealed class NccMeta : INccHeadChild, IMetadata, IXhtmlSerializer
{
    /// <summary>
    /// Uses the first of these that is set: name, http-equiv, the literal "charset" when Charset is
    /// set, property, and otherwise an empty string. Example: a meta with only charset="utf-8"
    /// reads as Name "charset" and Value "utf-8".
    /// </summary>
    string IMetadata.Name => Name ?? HttpEquiv ?? (Charset is not null ? "charset" : null) ?? Property ?? "";

    /// <summary>
    /// Content takes priority, so when both are set the charset value is hidden behind the content.
    /// </summary>
    string IMetadata.Value => Content ?? Charset ?? "";

    public string? HttpEquiv { get; set; }

    public string? Name { get; set; }

    public string? Charset { get; set; }

    public string? Property { get; set; }

    public string? Content { get; set; }

    public string? Scheme { get; set; }

    public XElement ToXhtml() => new (XhtmlTagNames.Meta, ToXhtmlFragment());

    /// <summary>
    /// The attribute order is always this one, whatever order the parsed element used.
    /// </summary>
    private IEnumerable<XObject> ToXhtmlFragment()
    {
        if (HttpEquiv is not null)
        {
            yield return new XAttribute(XhtmlAttributeNames.HttpEquiv, HttpEquiv);
        }

        if (Name is not null)
        {
            yield return new XAttribute(XhtmlAttributeNames.Name, Name);
        }

        if (Charset is not null)
        {
            yield return new XAttribute(XhtmlAttributeNames.Charset, Charset);
        }

        if (Property is not null)
        {
            yield return new XAttribute(XhtmlAttributeNames.Property, Property);
        }

        if (Content is not null)
        {
            yield return new XAttribute(XhtmlAttributeNames.Content, Content);
        }

        if (Scheme is not null)
        {
            yield return new XAttribute(XhtmlAttributeNames.Scheme, Scheme);
        }
    }

    public static NccMeta Parse(IElement htmlElement) =>
        new()
        {
            HttpEquiv = htmlElement.GetAttribute("http-equiv"),
            Name = htmlElement.GetAttribute("name"),
            Charset = htmlElement.GetAttribute("charset"),
            Property = htmlElement.GetAttribute("property"),
            Content = htmlElement.GetAttribute("content"),
            Scheme = htmlElement.GetAttribute("scheme"),
        };
}
