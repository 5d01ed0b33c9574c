/*
 * Models one ref element of a Master SMIL body, holding its id, title and src plus the base URI it
 * was read from. Parse copies the attributes, and ToXml writes back only the attributes that are
 * not null, in the order id, src, title.
 */
using System.Xml.Linq;
using AngleSharp.Dom;
using Cydevex.Documents.SMIL;

namespace Cydevex.Documents.DAISY2.MasterSMIL;

/// <summary>
/// Master SMILドキュメント内の参照を表すクラスです。
/// A reference element in Master SMIL document.
/// Represents a &lt;ref&gt; element in the Master SMIL document.
/// </summary>
public sealed record MasterSmilRef(Uri BaseUri, string Id, string Title, string Src)
{
    /// <summary>
    /// Every attribute starts as null, so ToXml on this instance gives a bare ref element.
    /// </summary>
    public MasterSmilRef(Uri baseUri) : this(baseUri, null!, null!, null!) { }
    public static MasterSmilRef Parse(IElement x)
    {
        var id = x.GetAttribute("id");
        var title = x.GetAttribute("title");
        var src = x.GetAttribute("src");
        // Missing attributes come through as null from GetAttribute, and the Uri constructor
        // throws when the element's base URI is not absolute.
        return new MasterSmilRef(new Uri(x.BaseUri), id, title, src);
    }
    public XElement ToXml()
    {
        return new XElement("ref", Manifest());

        IEnumerable<XAttribute> Manifest()
        {
            if (Id is not null)
            {
                yield return new XAttribute("id", Id);
            }
            if (Src is not null)
            {
                yield return new XAttribute("src", Src);
            }
            if (Title is not null)
            {
                yield return new XAttribute("title", Title);
            }
        }
    }
}
