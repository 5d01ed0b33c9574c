/*
 * Holds a parsed SMIL document: its base URI, body sequence, metadata, and optional layout and
 * switch. It converts the document to and from XML. Parse walks an AngleSharp XML DOM, hands the
 * head element to the metadata, layout and switch parsers and the body element to the sequence
 * parser, then builds the record through the full constructor. ToXml goes the other way for the
 * Smil1 and Daisy2 modes, passing head and body content to the collections' own ToXml methods.
 * Equality, hashing, printing and copying are written out by hand and cover all five fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using AngleSharp.Xml.Dom;
using System.Runtime.CompilerServices;

namespace Cydevex.Documents.SMIL;

public sealed record SmilDocument
{
    private readonly Uri _baseUri;
    private readonly SmilSequenceItemCollection _body;
    private readonly SmilMetadataCollection _metadata;
    private readonly SmilLayout _layout;
    private readonly SmilLayoutSwitch _switch;

    private new Type EqualityContract
        => typeof(SmilDocument);

    public SmilDocument(Uri baseUri, SmilSequenceItemCollection body, SmilMetadataCollection metadata, SmilLayout layout, SmilLayoutSwitch @switch)
    {
        _baseUri = baseUri;
        _body = body;
        _metadata = metadata;
        _layout = layout;
        _switch = @switch;
    }

    /// <summary>
    /// Creates empty body and metadata collections, while layout and switch stay null; printing,
    /// hashing and equality all accept those nulls.
    /// </summary>
    public SmilDocument(Uri baseUri)
    {
        _baseUri = baseUri;
        _body = new SmilSequenceItemCollection();
        _metadata = new SmilMetadataCollection();
    }

    public Uri BaseUri
        => _baseUri;

    public SmilSequenceItemCollection Body
        => _body;

    public SmilMetadataCollection Metadata
        => _metadata;

    public SmilLayout Layout
        => _layout;

    public SmilLayoutSwitch Switch
        => _switch;

    public static SmilDocument Parse(IXmlDocument xml, SmilCompatibility compatibility)
    {
        var root = xml.DocumentElement;
        // SingleOrDefault returns null when there is no head and throws when the document has more
        // than one. A null head still reaches SmilMetadataCollection.Parse, which then returns an
        // empty collection.
        var head = root.GetElementsByTagName("head").SingleOrDefault();
        var metadata = SmilMetadataCollection.Parse(head, compatibility);
        var layoutElement = head?.GetElementsByTagName("layout")?.SingleOrDefault();
        var layout = layoutElement != null ? SmilLayout.Parse(layoutElement, compatibility) : null;
        var switchElement = head?.GetElementsByTagName("switch")?.SingleOrDefault();
        var switchh = switchElement != null ? SmilLayoutSwitch.Parse(switchElement, compatibility) : null;
        var bodyElement = root.GetElementsByTagName("body").SingleOrDefault();
        // A document with no body element gets an empty sequence collection rather than a null
        // body.
        var sequenceBody = bodyElement != null ? SmilSequenceItemCollection.Parse(bodyElement, compatibility) : new SmilSequenceItemCollection();
        return new SmilDocument(new Uri(xml.BaseUri), sequenceBody, metadata, layout, switchh);
    }

    public XDocument ToXml(SmilCompatibility compatibility)
    {
        // Only Smil1 and Daisy2 produce markup. Any other value returns a document with no
        // root. Layout, switch and base URI are never written in either case.
        if (compatibility == SmilCompatibility.Smil1 || compatibility == SmilCompatibility.Daisy2)
        {
            return new XDocument(
                new XDocumentType("SMIL", "-//W3C//DTD SMIL 1.0//EN", "http://www.w3.org/TR/REC-SMIL/SMIL10.dtd", null),
                new XElement("smil", [
                    new XElement("head", this.Metadata.ToXml(compatibility)),
                    new XElement("body", this.Body.ToXml(compatibility))
                ])
            );
        }
        else
            return new XDocument();
    }

    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append("SmilDocument");
        builder.Append(" { ");
        // PrintMembers always returns true, so a space always precedes the closing brace, and a
        // null member such as a missing Layout prints as nothing after its "Layout = " label.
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
        builder.Append("BaseUri = ");
        builder.Append((object?)BaseUri);
        builder.Append(", Body = ");
        builder.Append((object?)Body);
        builder.Append(", Metadata = ");
        builder.Append((object?)Metadata);
        builder.Append(", Layout = ");
        builder.Append((object?)Layout);
        builder.Append(", Switch = ");
        builder.Append((object?)Switch);
        return true;
    }

    public override int GetHashCode()
    {
        // Folds the type's hash and then each field's hash in declaration order, multiplying by
        // the same constant at each step. The arithmetic wraps on overflow in C#'s default
        // unchecked context, and null fields hash through EqualityComparer.Default.
        return ((((EqualityComparer<Type>.Default.GetHashCode(this.EqualityContract) * -1521134295 + EqualityComparer<Uri>.Default.GetHashCode(this._baseUri)) * -1521134295 + EqualityComparer<SmilSequenceItemCollection>.Default.GetHashCode(this._body)) * -1521134295 + EqualityComparer<SmilMetadataCollection>.Default.GetHashCode(this._metadata)) * -1521134295 + EqualityComparer<SmilLayout>.Default.GetHashCode(this._layout)) * -1521134295 + EqualityComparer<SmilLayoutSwitch>.Default.GetHashCode(this._switch);
    }

    public bool Equals(SmilDocument? other)
    {
        // Metadata is compared with EqualityComparer.Default, and SmilMetadataCollection, a
        // Collection<T>, does not override Equals. Two documents holding distinct metadata
        // collections with identical contents therefore compare unequal.
        return ReferenceEquals(this, other) || ((other != null) && (this.EqualityContract == other.EqualityContract) && EqualityComparer<Uri>.Default.Equals(this._baseUri, other._baseUri) && EqualityComparer<SmilSequenceItemCollection>.Default.Equals(this._body, other._body) && EqualityComparer<SmilMetadataCollection>.Default.Equals(this._metadata, other._metadata) && EqualityComparer<SmilLayout>.Default.Equals(this._layout, other._layout) && EqualityComparer<SmilLayoutSwitch>.Default.Equals(this._switch, other._switch));
    }

    /// <summary>
    /// Copies field references only, so a copy shares its body and metadata collections with the
    /// original.
    /// </summary>
    private SmilDocument(SmilDocument original)
    {
        _baseUri = original._baseUri;
        _body = original._body;
        _metadata = original._metadata;
        _layout = original._layout;
        _switch = original._switch;
    }
}
