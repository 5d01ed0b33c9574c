/*
 * Holds one keyEncryptor entry: its uri and hash algorithm attributes, plus an optional
 * encryptedKey child read from the password key encryptor namespace.
 */
using System;
using System.Xml.Serialization;

namespace Cydevex.Documents.OpenXml.Encryption.Agile.Xml;

[Serializable]
[XmlType(Namespace = "http://schemas.microsoft.com/office/2006/encryption")]
public sealed class KeyEncryptor
{
    [XmlAttribute(AttributeName = "uri")]
    public string? Uri { get; set; }

    [XmlAttribute(AttributeName = "hashAlgorithm")]
    public string? HashAlgorithm { get; set; }

    /// <summary>
    /// This namespace matches EncryptedKey's own XmlType.
    /// </summary>
    [XmlElement(ElementName = "encryptedKey", Namespace = "http://schemas.microsoft.com/office/2006/keyEncryptor/password")]
    public EncryptedKey? EncryptedKey { get; set; }
}
