/*
 * Holds the EncryptionProviderData element's text content as a single string.
 */
#pragma warning disable CS8618 // Non-nullable field must contain a non-null value when exiting constructor. Consider declaring as nullable.
using System.Xml.Serialization;

namespace Cydevex.Documents.OpenXml.Encryption.Extensible.Xml;

[Serializable]
[XmlType(Namespace = "urn:schemas-microsoft-com:office:office")]
public class EncryptionProviderData
{
    /// <summary>
    /// Receives the element's inner text as is, without parsing it.
    /// </summary>
    [XmlText] public string Value { get; set; }
}
