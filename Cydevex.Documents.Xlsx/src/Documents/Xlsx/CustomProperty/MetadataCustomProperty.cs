/*
 * Stores a collection of IMetadata as a single custom document property of a spreadsheet package
 * and reads it back. Write serializes the items to unformatted XML and either replaces the text of
 * the property with the fixed name or appends a new one. Read finds that property by name, parses
 * its text and deserializes it. Read returns an empty sequence when the part, the property or its
 * text is missing, or when parsing fails.
 */
using DocumentFormat.OpenXml.CustomProperties;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.VariantTypes;
using Cydevex.Documents.DataModel.Metadata;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Linq;

namespace Cydevex.Documents.Xlsx.CustomProperty;

public static class MetadataCustomProperty
{
	internal const string Guid = "{73A27057-DFB2-4616-BC90-98441A00CED9}";
	internal const string JukeDox4Metadata = "JukeDoX4Metadata";

	public static void Write(SpreadsheetDocument document, IEnumerable<IMetadata> metadata)
	{
		var part = document.CustomFilePropertiesPart ?? document.AddCustomFilePropertiesPart();
		// Creates the Properties root when the part is new or has none, so the lookup and
		// AppendChild below have an element to work on.
		part!.Properties ??= new Properties();
		var properties = document.CustomFilePropertiesPart.Properties;

		var property = properties.Elements<CustomDocumentProperty>()
			.FirstOrDefault(x => x.Name == JukeDox4Metadata);
		if (property is not null)
		{
			property.VTBString = new(SimpleMetadataXmlSerializer.Serialize(metadata).ToString(SaveOptions.DisableFormatting));
			return;
		}

		// Ids begin at 2 and grow with the number of existing children; for example, three
		// existing properties give id 5.
		var pid = 2 + properties.ChildElements.Count;
		var json = SimpleMetadataXmlSerializer.Serialize(metadata).ToString(SaveOptions.DisableFormatting);
		var newProperty = new CustomDocumentProperty
		{
			FormatId = Guid,
			PropertyId = pid,
			Name = new(JukeDox4Metadata),
			VTBString = new(json)
		};
		part.Properties.AppendChild(newProperty);
	}

	public static IEnumerable<IMetadata>
		Read(SpreadsheetDocument document)
	{
		if (document.CustomFilePropertiesPart?.Properties is null) { return []; }

		var properties = document.CustomFilePropertiesPart.Properties;
		var property = properties.Elements<CustomDocumentProperty>()
			.FirstOrDefault(x => x.Name == JukeDox4Metadata);
		if (property is not null)
		{
			var value = property.VTBString;
			if (value is not null)
			{
				// 未知のデータを読んだときに、例外を発生するかもしれないので丸めこむ。
				try
				{
					return SimpleMetadataXmlSerializer.Deserialize(XDocument.Parse(value.InnerText));
				}
				catch { return []; }
			}
		}
		return [];
	}
}
