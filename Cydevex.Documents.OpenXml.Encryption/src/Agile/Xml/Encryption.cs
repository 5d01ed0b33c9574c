/*
 * Maps the root encryption XML element, with its key data, data integrity and key encryptor list,
 * onto objects for XmlSerializer.
 */
using System;
using System.Xml.Serialization;

namespace Cydevex.Documents.OpenXml.Encryption.Agile.Xml;

[Serializable]
[XmlType(Namespace = "http://schemas.microsoft.com/office/2006/encryption")]
[XmlRoot("encryption", Namespace = "http://schemas.microsoft.com/office/2006/encryption", IsNullable = false)]
public class Encryption
{
    [XmlElement(ElementName = "keyData", Type = typeof(KeyData))]
    public KeyData? KeyData { get; set; }

    [XmlElement(ElementName = "dataIntegrity", Type = typeof(DataIntegrity), IsNullable = true)]
    public DataIntegrity? DataIntegrity { get; set; }

    /// <summary>
    /// Each keyEncryptor child of the keyEncryptors wrapper element becomes one array item.
    /// </summary>
    [XmlArray("keyEncryptors")]
    [XmlArrayItem("keyEncryptor")]
    public KeyEncryptor[]? KeyEncryptor { get; set; }
}
