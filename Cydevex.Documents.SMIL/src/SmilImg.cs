/*
 * Represents one img media object in a SMIL sequence or parallel group, read from an AngleSharp
 * element and written back as an img XElement. Parse copies the element's base URI and its id,
 * src, type, title and alt attributes into the constructor. ToXml emits those attributes again
 * through InternalXmlGenerator and ignores its compatibility argument. Equality, hashing, printing
 * and copying are spelled out by hand over the six backing fields.
 */
using System;
using System.Text;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using AngleSharp.Dom;
using System.Runtime.CompilerServices;

namespace Cydevex.Documents.SMIL;

/// <summary>
/// Every property has a public setter. Changing one after the image is stored in a hashed
/// collection changes its hash code, so the collection may no longer find it.
/// </summary>
public sealed record SmilImg : ISmilSequenceItem, ISmilItem, IXmlSerializable, ISmilParallelItem, ISmilMediaObject
{
    private string _alt;
    private string _src;
    private string _title;
    private string _type;
    private Uri? _baseUri;
    private string? _id;

    public SmilImg(Uri baseUri, string id, string src, string type, string title, string alt)
    {
        this.BaseUri = baseUri;
        this.Id = id;
        this.Src = src;
        this.Type = type;
        this.Title = title;
        this.Alt = alt;
    }

    public string Alt { get => _alt; set => _alt = value; }
    public string Src { get => _src; set => _src = value; }
    public string Title { get => _title; set => _title = value; }
    public string Type { get => _type; set => _type = value; }
    public Uri? BaseUri { get => _baseUri; set => _baseUri = value; }
    public string? Id { get => _id; set => _id = value; }

    /// <summary>
    /// The spread turns the lazily generated attributes into an array for XElement's content
    /// parameter. When every attribute is null the result is an empty img element.
    /// </summary>
    public XElement ToXml(SmilCompatibility compatibility)
        => new("img", [.. this.InternalXmlGenerator()]);

    private new Type EqualityContract
        => typeof(SmilImg);

    /// <summary>
    /// AngleSharp's GetAttribute returns null for an absent attribute, so a missing attribute stays
    /// null here and is left out again when the image is written back.
    /// </summary>
    public static SmilImg Parse(IElement element, SmilCompatibility compatibility)
        => new(
            new Uri(element.BaseUri),
            element.GetAttribute("id"),
            element.GetAttribute("src"),
            element.GetAttribute("type"),
            element.GetAttribute("title"),
            element.GetAttribute("alt")
        );

    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append("SmilImg");
        builder.Append(" { ");
        if (PrintMembers(builder))
        {
            builder.Append(' ');
        }
        builder.Append('}');
        return builder.ToString();
    }

    private bool PrintMembers(StringBuilder builder)
    {
        RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append("Alt = ");
        builder.Append((object?)this.Alt);
        builder.Append(", Src = ");
        builder.Append((object?)this.Src);
        builder.Append(", Title = ");
        builder.Append((object?)this.Title);
        builder.Append(", Type = ");
        builder.Append((object?)this.Type);
        builder.Append(", BaseUri = ");
        builder.Append((object?)this.BaseUri);
        builder.Append(", Id = ");
        builder.Append((object?)this.Id);
        return true;
    }

    public override int GetHashCode()
    {
        return (((((EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<String>.Default.GetHashCode(_alt)) * -1521134295 + EqualityComparer<String>.Default.GetHashCode(_src)) * -1521134295 + EqualityComparer<String>.Default.GetHashCode(_title)) * -1521134295 + EqualityComparer<String>.Default.GetHashCode(_type)) * -1521134295 + EqualityComparer<Uri>.Default.GetHashCode(_baseUri)) * -1521134295 + EqualityComparer<String>.Default.GetHashCode(_id);
    }

    public bool Equals(SmilImg? other)
    {
        // String fields compare through EqualityComparer<string>.Default, which is ordinal and
        // case-sensitive: alt values "Map" and "map" make two images unequal.
        return ReferenceEquals(this, other) || ((other != null) && EqualityContract == other.EqualityContract && EqualityComparer<String>.Default.Equals(_alt, other._alt) && EqualityComparer<String>.Default.Equals(_src, other._src) && EqualityComparer<String>.Default.Equals(_title, other._title) && EqualityComparer<String>.Default.Equals(_type, other._type) && EqualityComparer<Uri>.Default.Equals(_baseUri, other._baseUri) && EqualityComparer<String>.Default.Equals(_id, other._id));
    }

    /// <summary>
    /// Copies the six fields directly, bypassing the property setters; the strings and the Uri are
    /// shared with the original.
    /// </summary>
    private SmilImg(SmilImg original)
    {
        _alt = original._alt;
        _src = original._src;
        _title = original._title;
        _type = original._type;
        _baseUri = original._baseUri;
        _id = original._id;
    }

    /// <summary>
    /// Yields attributes in the fixed order id, src, type, title, alt, and skips a value only when
    /// it is null.
    /// </summary>
    private IEnumerable<Object> InternalXmlGenerator()
    {
        if (this.Id != null)
        {
            yield return new XAttribute("id", this.Id);
        }
        if (this.Src != null)
        {
            yield return new XAttribute("src", this.Src);
        }
        if (this.Type != null)
        {
            yield return new XAttribute("type", this.Type);
        }
        if (this.Title != null)
        {
            yield return new XAttribute("title", this.Title);
        }
        if (this.Alt != null)
        {
            yield return new XAttribute("alt", this.Alt);
        }
    }
}
