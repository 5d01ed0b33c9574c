using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using AngleSharp.Dom;
using System.Xml.Linq;
using System.Linq;

namespace Cydevex.Documents.SMIL;

/// <summary>
/// A par time container whose children play in parallel. Record equality compares Children by
/// reference, because the collection type does not override Equals. Two pars with equal content but
/// separate collections are therefore unequal.
/// </summary>
public sealed record SmilPar : ISmilSequenceItem, ISmilParallelItem
{
    /// <summary>
    /// Brief description of the content. (CC PP)
    /// </summary>
    public string? Abstract { get; set; }

    /// <summary>
    /// Author is written referring a person who contributed to the writing of the work. 
    /// </summary>
    public string? Author { get; set; }

    /// <summary>
    /// When playback must begin relative to the parent time container. In a seq, begin is relative to the preceding ending event of a child.
    /// </summary>
    public string? Begin { get; set; }

    /// <summary>
    /// Copyright carrying details (CC PP)
    /// </summary>
    public string? Copyright { get; set; }

    /// <summary>
    /// Duration of the active period of an element, measured from when it begins (Begin) to when it ends  (End).
    /// </summary>
    public string? Dur { get; set; }

    /// <summary>
    /// When playback must end, relative to the parent time container.In a seq, endis relative to the preceding ending event of a child.
    /// </summary>
    public string? End { get; set; }

    /// <summary>
    /// Indicates dependence on a child element.
    /// </summary>
    public string? EndSync { get; set; }

    /// <summary>
    /// Simple iteration; value must be an integer or "indefinite".
    /// </summary>
    public string? Repeat { get; set; }

    /// <summary>
    /// Title carrying details (CC PP)
    /// </summary>
    public string? Title { get; set; }

    /// <summary>
    /// Collection of child elements.
    /// </summary>
    public SmilParallelItemCollection Children { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="SmilPar"/> record.
    /// </summary>
    public SmilPar(Uri baseUri, SmilParallelItemCollection children)
    {
        // The given collection is stored as is, not copied, so later changes made by the caller
        // show up in this par.
        BaseUri = baseUri;
        Children = children;
    }
    /// <summary>
    /// Initializes a new instance of the <see cref="SmilPar"/> record.
    /// </summary>
    public SmilPar(Uri baseUri)
    {
        BaseUri = baseUri;
        Children = new SmilParallelItemCollection();
    }

    /// <summary>
    /// Full URI of the document this element is within.
    /// </summary>
    public Uri BaseUri { get; set; }

    public string? Id { get; set; }

    /// <summary>
    /// Attributes are written in a fixed order and only when non-null, so an empty string still
    /// yields an empty attribute. Children keep their collection order.
    /// </summary>
    public XElement ToXml(SmilCompatibility compatibility)
    {
        XElement element = new("par",
            CreateAttributes().ToArray(),
            Children.Select(x => x.ToXml(compatibility)).ToArray());

        return element;
        IEnumerable<object> CreateAttributes()
        {
            if (Id != null) yield return new XAttribute("id", Id);
            if (Abstract != null) yield return new XAttribute("abstract", Abstract);
            if (Author != null) yield return new XAttribute("author", Author);
            if (Begin != null) yield return new XAttribute("begin", Begin);
            if (Copyright != null) yield return new XAttribute("copyright", Copyright);
            if (Dur != null) yield return new XAttribute("dur", Dur);
            if (End != null) yield return new XAttribute("end", End);
            if (EndSync != null) yield return new XAttribute("endsync", EndSync);
            if (Repeat != null) yield return new XAttribute("repeat", Repeat);
            if (Title != null) yield return new XAttribute("title", Title);
        }
    }

    public static SmilPar Parse(IElement element, SmilCompatibility compatibility)
    {
        // new Uri throws when the element has no absolute base URI. Children are parsed before
        // this par's attributes are read, recursing through nested par and seq. Attributes missing
        // from the source stay null, so ToXml omits them again.
        SmilPar result = new(new Uri(element.BaseUri), SmilParallelItemCollection.Parse(element, compatibility))
        {
            Id = element.Id,
            Abstract = element.GetAttribute("abstract"),
            Author = element.GetAttribute("author"),
            Begin = element.GetAttribute("begin"),
            Copyright = element.GetAttribute("copyright"),
            Dur = element.GetAttribute("dur"),
            End = element.GetAttribute("end"),
            EndSync = element.GetAttribute("endsync"),
            Repeat = element.GetAttribute("repeat"),
            Title = element.GetAttribute("title")
        };
        return result;
    }
}
