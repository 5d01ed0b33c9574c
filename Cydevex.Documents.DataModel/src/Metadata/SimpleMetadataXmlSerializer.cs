/*
 * Converts metadata to and from XML of the form metadata/item/(name, value), and reads items back
 * as SimpleMetadata.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Cydevex.Documents.DataModel.Metadata;

public static class SimpleMetadataXmlSerializer
{
    public const string RootElementName = "metadata";
    public const string Item = "item";
    public const string Name = "name";
    public const string Value = "value";

    public static XDocument Serialize(
        IEnumerable<IMetadata> metadata)
    {
        var document = new XDocument();
        var root = new XElement(RootElementName);
        document.Add(root);

        foreach (var item in metadata)
        {
            // A null Value writes an empty value element, which reads back as an empty string, not
            // null.
            root.Add(
                new XElement(
                    Item,
                    new[]
                    {
                        new XElement(Name, item.Name),
                        new XElement(Value, item.Value),
                    }));
        }

        return document;
    }

    /// <summary>
    /// Items are read lazily on enumeration, and the root's name is not checked, only its item
    /// children.
    /// </summary>
    public static IEnumerable<IMetadata> Deserialize(
        XDocument document)
    {
        var root = document.Root;
        if (root == null)
        {
            yield break;
        }

        foreach (var itemElement in root.Elements(Item))
        {
            var name = itemElement.Element(Name);
            if (name == null)
            {
                continue;
            }

            // An item without a value element gives a null value, while an item without a name
            // element is skipped.
            var value = itemElement.Element(Value)?.Value;
            yield return new SimpleMetadata(name.Value, value);
        }
    }
}
