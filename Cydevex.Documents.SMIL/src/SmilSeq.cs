/*
 * Represents a SMIL seq container as a mutable record that holds timing and metadata strings and a
 * collection of child items. Parse reads the attributes from an AngleSharp element and hands the
 * child elements to SmilSequenceItemCollection.Parse. ToXml writes a "seq" element with each
 * non-null attribute, in a fixed order, followed by the output of each child's ToXml. The
 * compatibility value is passed only to the children, because none of the seq's own attribute
 * names depend on it.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using AngleSharp.Dom;

namespace Cydevex.Documents.SMIL;

public sealed record SmilSeq : ISmilSequenceItem, ISmilItem, IXmlSerializable, ISmilParallelItem
{
  private string? mAbstract;
  private string? mAuthor;
  private string? mBegin;
  private string? mCopyright;
  private string? mDur;
  private string? mEnd;
  private string? mRepeat;
  private string? mTitle;
  /// <summary>
  /// Set only in the constructors, and Children has no setter, so the instance keeps the same
  /// collection for its whole life.
  /// </summary>
  private readonly SmilSequenceItemCollection mChildren;
  private Uri? mBaseUri;
  private string? mId;

  public SmilSeq(Uri baseUri,
                 SmilSequenceItemCollection children)
  {
    BaseUri = baseUri;
    mChildren = children;
  }


  /// <summary>
  /// Use this constructor when no children are known yet; it starts with an empty collection.
  /// </summary>
  public SmilSeq(Uri baseUri)
  {
    BaseUri = baseUri;
    mChildren = new SmilSequenceItemCollection();
  }

  public string? Abstract
  {
    get => mAbstract;
    set => mAbstract = value;
  }

  public string? Author
  {
    get => mAuthor;
    set => mAuthor = value;
  }

  public string? Begin
  {
    get => mBegin;
    set => mBegin = value;
  }

  public string? Copyright
  {
    get => mCopyright;
    set => mCopyright = value;
  }

  public string? Dur
  {
    get => mDur;
    set => mDur = value;
  }

  public string? End
  {
    get => mEnd;
    set => mEnd = value;
  }

  public string? Repeat
  {
    get => mRepeat;
    set => mRepeat = value;
  }

  public string? Title
  {
    get => mTitle;
    set => mTitle = value;
  }

  public SmilSequenceItemCollection Children => mChildren;

  public Uri? BaseUri
  {
    get => mBaseUri;
    set => mBaseUri = value;
  }

  public string? Id
  {
    get => mId;
    set => mId = value;
  }

  /// <summary>
  /// Converts the object to an XElement.
  /// </summary>
  /// <returns>The XML element</returns>
  public XElement ToXml(SmilCompatibility compatibility) =>
    new XElement("seq",
      (
        from x in
        new object?[]
        {
          Id == null ? null : new XAttribute("id", Id),
          Abstract == null ? null : new XAttribute("abstract", Abstract),
          Author == null ? null : new XAttribute("author", Author),
          Begin == null ? null : new XAttribute("begin", Begin),
          Copyright == null
            ? null
            : new XAttribute("copyright", Copyright),
          Dur == null ? null : new XAttribute("dur", Dur),
          End == null ? null : new XAttribute("end", End),
          Repeat == null ? null : new XAttribute("repeat", Repeat),
          Title == null ? null : new XAttribute("title", Title),
        }
        where x != null
        select x
      ).ToArray(),
      Children.Select(child => child.ToXml(compatibility)).ToArray());

  /// <summary>
  /// The children are parsed in the constructor call, before the initializer sets the attributes.
  /// Id is taken from element.Id, not GetAttribute("id"). new Uri throws if the element has no
  /// absolute base URI.
  /// </summary>
  public static SmilSeq Parse(IElement element,
                              SmilCompatibility compatibility) =>
    new SmilSeq(new Uri(element.BaseUri),
                SmilSequenceItemCollection.Parse(element, compatibility))
    {
      Id = element.Id,
      Abstract = element.GetAttribute("abstract"),
      Author = element.GetAttribute("author"),
      Begin = element.GetAttribute("begin"),
      Copyright = element.GetAttribute("copyright"),
      Dur = element.GetAttribute("dur"),
      End = element.GetAttribute("end"),
      Repeat = element.GetAttribute("repeat"),
      Title = element.GetAttribute("title"),
    };
}
