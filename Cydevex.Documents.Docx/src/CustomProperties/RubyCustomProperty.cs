/*
 * Keeps the document's ruby entries in a custom file property named JukeDoX4Ruby, as unformatted
 * XML produced by SimpleRubyXmlSerializer. Write ensures the custom properties part and its root
 * exist. It overwrites the value if the property is already present and otherwise appends it under
 * this class's own format id. Read looks the property up by name and deserializes it.
 */
using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.CustomProperties;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.VariantTypes;
using Cydevex.Documents.DataModel.Ruby;

namespace Cydevex.Documents.Docx.CustomProperties;

public static class RubyCustomProperty
{
    internal const string Guid = "{73A27057-DFB2-4616-BC90-98441A00CE23}";
    internal const string JukeDox4Ruby = "JukeDoX4Ruby";

    public static void Write(WordprocessingDocument document, IEnumerable<IRuby> rubies)
    {
        var part = document.CustomFilePropertiesPart ?? document.AddCustomFilePropertiesPart();
        if (part is not null)
        {
            part.Properties ??= new Properties();
        }

        var property = document.CustomFilePropertiesPart.Properties
            .Elements<CustomDocumentProperty>().FirstOrDefault(x => x.Name == JukeDox4Ruby);

        if (property is not null)
        {
            // Updating in place keeps the property's existing id and avoids a second entry with
            // the same name.
            property.VTBString = new VTBString(
                SimpleRubyXmlSerializer.Serialize(rubies).ToString(SaveOptions.DisableFormatting));
            return;
        }

        // Ids below 2 are reserved for custom properties, so the new id is the current child count
        // plus 2; with no existing properties it is 2.
        var number = 2 + part.Properties.ChildElements.Count;
        var vtbString = SimpleRubyXmlSerializer.Serialize(rubies).ToString(SaveOptions.DisableFormatting);
        var customDocumentProperty = new CustomDocumentProperty
        {
            FormatId = Guid,
            PropertyId = number,
            Name = new StringValue(JukeDox4Ruby),
            VTBString = new VTBString(vtbString)
        };
        part.Properties.AppendChild(customDocumentProperty);
    }

    public static IEnumerable<IRuby> Read(WordprocessingDocument document)
    {
        if (document.CustomFilePropertiesPart?.Properties is null)
        {
            return Enumerable.Empty<IRuby>();
        }

        var property = document.CustomFilePropertiesPart.Properties
            .Elements<CustomDocumentProperty>().FirstOrDefault(x => x.Name == JukeDox4Ruby);
        if (property is not null)
        {
            if (property.VTBString is { } vtbString)
            {
                try
                {
                    // Malformed XML or a failed deserialize returns an empty set instead of
                    // throwing.
                    return SimpleRubyXmlSerializer.Deserialize(XDocument.Parse(vtbString.InnerText));
                }
                catch
                {
                    return Enumerable.Empty<IRuby>();
                }
            }
        }

        return Enumerable.Empty<IRuby>();
    }
}
