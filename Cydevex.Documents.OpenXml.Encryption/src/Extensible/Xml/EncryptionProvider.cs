/*
 * Holds the EncryptionProvider element: its Id and Url attributes and the nested provider data
 * element, all in the office namespace.
 */
#pragma warning disable CS8618 // Non-nullable field must contain a non-null value when exiting constructor. Consider declaring as nullable.
using System.Xml.Serialization;

namespace Cydevex.Documents.OpenXml.Encryption.Extensible.Xml;

[Serializable]
[XmlType(Namespace = "urn:schemas-microsoft-com:office:office")]
public class EncryptionProvider
{
    /// <summary>
    /// These attributes are matched without a namespace prefix; a missing one leaves the property
    /// null.
    /// </summary>
    [XmlAttribute(AttributeName = "Id")] public string Id { get; set; }

    [XmlAttribute(AttributeName = "Url")] public string Url { get; set; }

    [XmlElement(ElementName = "EncryptionProviderData")] public EncryptionProviderData EncryptionProviderData { get; set; }
}
