/*
 * Maps the root EncryptionData element to an object that XmlSerializer fills from the header XML,
 * holding its single EncryptionProvider child.
 */
#pragma warning disable CS8618 // Non-nullable field must contain a non-null value when exiting constructor. Consider declaring as nullable.
using System.Xml.Serialization;

namespace Cydevex.Documents.OpenXml.Encryption.Extensible.Xml;

/// <summary>
/// If the root name or namespace differs, Deserialize throws, and Load turns that into an invalid
/// result.
/// </summary>
[Serializable]
[XmlType(Namespace = "urn:schemas-microsoft-com:office:office")]
[XmlRoot(ElementName = "EncryptionData", Namespace = "urn:schemas-microsoft-com:office:office", IsNullable = false)]
public class EncryptionData
{
    [XmlElement(ElementName = "EncryptionProvider")]
    public EncryptionProvider EncryptionProvider { get; set; }
}
