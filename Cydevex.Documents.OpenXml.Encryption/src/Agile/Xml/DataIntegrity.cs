using System;
using System.Xml.Serialization;

namespace Cydevex.Documents.OpenXml.Encryption.Agile.Xml;

/// <summary>
/// The dataIntegrity element: the HMAC key and value of the encrypted package, each encrypted with
/// the secret key (base64).
/// </summary>
[Serializable]
[XmlType(Namespace = "http://schemas.microsoft.com/office/2006/encryption")]
public sealed class DataIntegrity
{
    [XmlAttribute("encryptedHmacKey")] public string? EncryptedHmacKey { get; set; }

    [XmlAttribute("encryptedHmacValue")] public string? EncryptedHmacValue { get; set; }
}
