/*
 * Stores a metadata collection in the document's custom file properties as one string property
 * named JukeDoX4Metadata, holding the collection serialized as unformatted XML. Write creates the
 * custom properties part and its root when they are absent. It then either replaces the existing
 * property's value or appends a new property. Read finds the same property by name and parses it
 * back.
 */
using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.CustomProperties;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.VariantTypes;
using Cydevex.Documents.DataModel.Metadata;

namespace Cydevex.Documents.Docx.CustomProperties;

public static class MetadataCustomProperty
{
    internal const string Guid = "{73A27057-DFB2-4616-BC90-98441A00CED9}";
    internal const string JukeDox4Metadata = "JukeDoX4Metadata";


    public static void Write(WordprocessingDocument document, IEnumerable<IMetadata> metadata)
    {
        var part = document.CustomFilePropertiesPart ?? document.AddCustomFilePropertiesPart();
        if (part is not null)
        {
            part.Properties ??= new Properties();
        }

        var property = document.CustomFilePropertiesPart.Properties
            .Elements<CustomDocumentProperty>().FirstOrDefault(x => x.Name == JukeDox4Metadata);

        if (property is not null)
        {
            property.VTBString = new VTBString(
                SimpleMetadataXmlSerializer.Serialize(metadata).ToString(SaveOptions.DisableFormatting));
            return;
        }

        // Custom property ids start at 2 because 0 and 1 are reserved in the property set format.
        // The id is the current child count plus 2, so three existing properties give id 5.
        var number = 2 + part.Properties.ChildElements.Count;
        var vtbString = SimpleMetadataXmlSerializer.Serialize(metadata).ToString(SaveOptions.DisableFormatting);
        var customDocumentProperty = new CustomDocumentProperty
        {
            FormatId = Guid,
            PropertyId = number,
            Name = new StringValue(JukeDox4Metadata),
            VTBString = new VTBString(vtbString)
        };
        part.Properties.AppendChild(customDocumentProperty);
    }

    public static IEnumerable<IMetadata> Read(WordprocessingDocument document)
    {
        if (document.CustomFilePropertiesPart?.Properties is null)
        {
            return Enumerable.Empty<IMetadata>();
        }

        var property = document.CustomFilePropertiesPart.Properties
            .Elements<CustomDocumentProperty>().FirstOrDefault(x => x.Name == JukeDox4Metadata);
        if (property is not null)
        {
            if (property.VTBString is { } vtbString)
            {
                try
                {
                    // Any failure to parse or deserialize the stored XML is swallowed and reported
                    // as no metadata. A missing part, property or string value gives the same
                    // empty result.
                    return SimpleMetadataXmlSerializer.Deserialize(XDocument.Parse(vtbString.InnerText));
                }
                catch
                {
                    return Enumerable.Empty<IMetadata>();
                }
            }
        }

        return Enumerable.Empty<IMetadata>();
    }
}
