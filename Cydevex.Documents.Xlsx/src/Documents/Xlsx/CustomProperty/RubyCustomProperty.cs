/*
 * Stores a collection of IRuby readings as one custom document property and reads it back,
 * following the same steps as the metadata property but under its own name and format id. Write
 * overwrites the existing property's text or appends a new property, and Read falls back to an
 * empty sequence when anything is missing or unreadable.
 */
using DocumentFormat.OpenXml.CustomProperties;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.VariantTypes;
using Cydevex.Documents.DataModel.Ruby;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Linq;

namespace Cydevex.Documents.Xlsx.CustomProperty;

public static class RubyCustomProperty
{
	internal const string Guid = "{73A27057-DFB2-4616-BC90-98441A00CE23}";
	internal const string JukeDox4Ruby = "JukeDoX4Ruby";

	public static void Write(SpreadsheetDocument document, IEnumerable<IRuby> rubies)
	{
		var part = document.CustomFilePropertiesPart ?? document.AddCustomFilePropertiesPart();
		// Ensures a Properties root exists before searching it, because a freshly added part has
		// none.
		part!.Properties ??= new Properties();

		var properties = document.CustomFilePropertiesPart.Properties;
		var property = properties.Elements<CustomDocumentProperty>()
			.FirstOrDefault(x => x.Name == JukeDox4Ruby);
		if (property is not null)
		{
			property.VTBString = new(SimpleRubyXmlSerializer.Serialize(rubies).ToString(SaveOptions.DisableFormatting));
		}
		else
		{
			// Counts all current children, so with two existing properties the new id is 4.
			var pid = 2 + properties.ChildElements.Count;
			var json = SimpleRubyXmlSerializer.Serialize(rubies).ToString(SaveOptions.DisableFormatting);
			var newProperty = new CustomDocumentProperty
			{
				FormatId = Guid,
				PropertyId = pid,
				Name = new(JukeDox4Ruby),
				VTBString = new(json)
			};
			part.Properties.AppendChild(newProperty);
		}
	}

	public static IEnumerable<IRuby> Read(SpreadsheetDocument document)
	{
		if (document.CustomFilePropertiesPart?.Properties is null) { return []; }

		var properties = document.CustomFilePropertiesPart.Properties;
		var property = properties.Elements<CustomDocumentProperty>()
			.FirstOrDefault(x => x.Name == JukeDox4Ruby);
		if (property is not null)
		{
			var vtbString = property.VTBString;
			if (vtbString is not null)
			{
				// 未知のデータを読んだときに、例外を発生するかもしれないので丸めこむ。
				try
				{
					// The stored text is a whole XML document, so it is parsed before the
					// serializer maps it back to rubies.
					return SimpleRubyXmlSerializer.Deserialize(XDocument.Parse(vtbString.InnerText));
				}
				catch { return []; }
			}
		}
		return [];
	}
}
