using System.Xml.Linq;

namespace Cydevex.Documents.SMIL;

/// <summary>
/// Shares its name with System.Xml.Serialization.IXmlSerializable, so qualify it when both
/// namespaces are imported.
/// </summary>
public interface IXmlSerializable
{
    XElement ToXml(SmilCompatibility compatibility);
}

public interface ISmilItem : IXmlSerializable
{
    /// <summary>
    /// Base URI for this element.
    /// </summary>
    Uri? BaseUri { get; set; }
    /// <summary>
    /// Element id.
    /// </summary>
    string? Id { get; set; }
}
