/*
 * Holds the title text of an NCC head, exposes it as metadata named "Title", and serializes it as
 * an XHTML title element.
 */
using System.Xml.Linq;
using AngleSharp.Dom;
using Cydevex.Documents.DAISY2.Xhtml;
using Cydevex.Documents.DataModel.Metadata;
using System.Text.Json.Serialization;

namespace Cydevex.Documents.DAISY2.NCC;

/// <summary>
/// NCCドキュメントの <head/> に含まれるタイトルを表すクラスです。
/// </summary>
public sealed class NccTitle : INccHeadChild, IMetadata, IXhtmlSerializer
{
    public string Name => "Title";

    public string Value => Title;

    /// <summary>
    /// タイトル
    /// </summary>
    public string Title { get; set; } = "";

    public XElement ToXhtml()
    {
        return new XElement(XhtmlTagNames.Title, Title);
    }

    /// <summary>
    /// Surrounding whitespace is trimmed, so text such as "  Book \n" gives the title "Book".
    /// </summary>
    public static NccTitle Parse(IElement htmlElement)
    {
        var meta = new NccTitle
        {
            Title = htmlElement.TextContent.Trim()
        };
        return meta;
    }
}
