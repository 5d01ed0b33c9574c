/*
 * Turns a core-properties XML element into a typed metadata record. The record holds the element's
 * local name, its text and a kind, and elements whose names aren't recognized yield null.
 */
using System.Xml.Linq;

namespace Cydevex.Documents.Metadata.CoreProperties;

public record CoreProperty : Cydevex.Documents.DataModel.Metadata.IMetadata
{
    /// <summary>
    /// Stores the arguments as given, with no validation.
    /// </summary>
    public CoreProperty(string name, string value, CorePropertyType type)
    {
        Name = name;
        Value = value;
        Type = type;
    }

    public CorePropertyType Type { get; init; }

    public string Name { get; init; }

    public string Value { get; init; }

    /// <summary>
    /// Compares the element's full name, namespace plus local name, against Scheme, so a same-named
    /// element in another namespace gives null. Callers must check for null. For example, a
    /// cp:keywords element with text "a;b" yields Name "keywords", Value "a;b" and Type
    /// CorePropertyKeywords. XElement.Value joins all descendant text, and an empty element gives
    /// "".
    /// </summary>
    public static CoreProperty Create(XElement elememt)
    {
        return elememt.Name switch
        {
            var value when value == Scheme.category => new CoreProperty(value.LocalName, elememt.Value, CorePropertyType.CorePropertyCategory),
            var value when value == Scheme.contentStatus => new CoreProperty(value.LocalName, elememt.Value, CorePropertyType.CorePropertyContentStatus),
            var value when value == Scheme.keywords => new CoreProperty(value.LocalName, elememt.Value, CorePropertyType.CorePropertyKeywords),
            var value when value == Scheme.lastModifiedBy => new CoreProperty(value.LocalName, elememt.Value, CorePropertyType.CorePropertyLastModifiedBy),
            var value when value == Scheme.lastPrinted => new CoreProperty(value.LocalName, elememt.Value, CorePropertyType.CorePropertyLastPrinted),
            var value when value == Scheme.revision => new CoreProperty(value.LocalName, elememt.Value, CorePropertyType.CorePropertyRevision),
            var value when value == Scheme.version => new CoreProperty(value.LocalName, elememt.Value, CorePropertyType.CorePropertyVersion),
            _ => null,
        };
    }
}
