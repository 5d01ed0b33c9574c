/*
 * Represents one generic meta entry with optional id, name and content, read from an AngleSharp
 * element and written back as a meta XElement. Parse copies the three attributes, and ToXml
 * re-emits whichever of them are non-null. The hand-written equality, hashing, printing and
 * copying cover the same three fields.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Collections.Generic;
using AngleSharp.Dom;
using System.Runtime.CompilerServices;

namespace Cydevex.Documents.SMIL;

public sealed record SmilMetadata : IXmlSerializable
{
    private string _id;
    private string _name;
    private string _content;

    public string Id { get => _id; set => _id = value; }
    public string Name { get => _name; set => _name = value; }
    public string Content { get => _content; set => _content = value; }

    /// <summary>
    /// The compatibility argument is not used, so every mode produces the same meta element.
    /// </summary>
    public XElement ToXml(SmilCompatibility compatibility)
        => new("meta", [.. this.InternalXmlGenerator()]);

    private new Type EqualityContract
        => typeof(SmilMetadata);

    /// <summary>
    /// GetAttribute returns null for an absent attribute, and a null field is omitted on output. A
    /// round trip therefore keeps a missing attribute missing instead of writing an empty value.
    /// </summary>
    public static SmilMetadata Parse(IElement meta, SmilCompatibility compatibility)
        => new()
        {
            Id = meta.GetAttribute("id"),
            Name = meta.GetAttribute("name"),
            Content = meta.GetAttribute("content")
        };

    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append("SmilMetadata");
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
        builder.Append("Id = ");
        builder.Append((object?)this.Id);
        builder.Append(", Name = ");
        builder.Append((object?)this.Name);
        builder.Append(", Content = ");
        builder.Append((object?)this.Content);
        return true;
    }

    public override int GetHashCode()
    {
        return ((EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<String>.Default.GetHashCode(_id)) * -1521134295 + EqualityComparer<String>.Default.GetHashCode(_name)) * -1521134295 + EqualityComparer<String>.Default.GetHashCode(_content);
    }

    public bool Equals(SmilMetadata? other)
    {
        // Strings compare ordinally and case-sensitively, and a null field equals only another
        // null field.
        return ReferenceEquals(this, other) || ((other != null) && (EqualityContract == other.EqualityContract) && EqualityComparer<String>.Default.Equals(_id, other._id) && EqualityComparer<String>.Default.Equals(_name, other._name) && EqualityComparer<String>.Default.Equals(_content, other._content));
    }

    /// <summary>
    /// Copies the three string references, bypassing the property setters.
    /// </summary>
    private SmilMetadata(SmilMetadata original)
    {
        _id = original._id;
        _name = original._name;
        _content = original._content;
    }

    public SmilMetadata()
    {
    }

    /// <summary>
    /// Yields id, name and content in that order, each only when non-null; a meta with all three
    /// null becomes an empty meta element.
    /// </summary>
    private IEnumerable<Object> InternalXmlGenerator()
    {
        if (this.Id != null)
        {
            yield return new XAttribute("id", this.Id);
        }
        if (this.Name != null)
        {
            yield return new XAttribute("name", this.Name);
        }
        if (this.Content != null)
        {
            yield return new XAttribute("content", this.Content);
        }
    }
}
