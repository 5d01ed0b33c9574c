/*
 * Represents a SMIL ref media item as a mutable record whose eight values are plain nullable
 * properties over private fields. Parse reads these values from an AngleSharp element, and ToXml
 * writes them back as a "ref" element. Both methods ask SmilCompatibilityHelper for the clip-begin
 * and clip-end attribute names for the given compatibility, so the names that are read match the
 * names that are written.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using AngleSharp.Dom;
using System.Xml.Linq;
using System.Xml.Schema;

namespace Cydevex.Documents.SMIL;

public sealed record SmilRef : ISmilSequenceItem, ISmilItem, IXmlSerializable, ISmilParallelItem, ISmilMediaObject, ISmilMediaClip
{
  private string? mClipBegin;
  private string? mClipEnd;
  private string? altValue;
  private string? srcValue;
  private string? titleValue;
  private string? typeValue;
  private Uri? mBaseUri;
  private string? mId;

  public SmilRef(Uri baseUri,
                 string? id,
                 string? src,
                 string? type,
                 string? title,
                 string? alt,
                 string? clipBegin,
                 string? clipEnd)
  {
    BaseUri = baseUri;
    Id = id;
    Src = src;
    Type = type;
    Title = title;
    Alt = alt;
    ClipBegin = clipBegin;
    ClipEnd = clipEnd;
  }

  public string? ClipBegin
  {
    get => mClipBegin;
    set => mClipBegin = value;
  }

  public string? ClipEnd
  {
    get => mClipEnd;
    set => mClipEnd = value;
  }

  public string? Alt
  {
    get => altValue;
    set => altValue = value;
  }

  public string? Src
  {
    get => srcValue;
    set => srcValue = value;
  }

  public string? Title
  {
    get => titleValue;
    set => titleValue = value;
  }

  public string? Type
  {
    get => typeValue;
    set => typeValue = value;
  }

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
  /// Attributes are written in a fixed order: id, src, type, title, alt, then the two clip
  /// attributes. The where clause drops every null entry, so an unset property writes no attribute,
  /// while an empty string still writes an empty attribute.
  /// </summary>
  public XElement ToXml(SmilCompatibility compatibility) =>
    new XElement("ref",
      ( from x in
        new[]
        {
          Id == null ? null : new XAttribute("id", Id),
          Src == null ? null : new XAttribute("src", Src),
          Type == null ? null : new XAttribute("type", Type),
          Title == null ? null : new XAttribute("title", Title),
          Alt == null ? null : new XAttribute("alt", Alt),
          ClipBegin == null
            ? null
            : new XAttribute(SmilCompatibilityHelper.ClipBegin(compatibility), ClipBegin),
          ClipEnd == null
            ? null
            : new XAttribute(SmilCompatibilityHelper.ClipEnd(compatibility), ClipEnd),
        }
        where x != null
        select (object)x
      ).ToArray());

  /// <summary>
  /// new Uri throws if the element's base URI is null or not absolute. The clip attribute names
  /// come from the same helper calls that ToXml uses, turned into text here for the lookup.
  /// </summary>
  public static SmilRef Parse(IElement element,
                              SmilCompatibility compatibility) =>
    new SmilRef(new Uri(element.BaseUri),
                element.GetAttribute("id"),
                element.GetAttribute("src"),
                element.GetAttribute("type"),
                element.GetAttribute("title"),
                element.GetAttribute("alt"),
                element.GetAttribute(SmilCompatibilityHelper.ClipBegin(compatibility).ToString()),
                element.GetAttribute(SmilCompatibilityHelper.ClipEnd(compatibility).ToString()));
}
