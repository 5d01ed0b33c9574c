/*
 * Wraps one XMP element as metadata, naming it by its local name.
 */
using System.Xml.Linq;
using Cydevex.Documents.DataModel.Metadata;

namespace Cydevex.Documents.PDF;

public sealed record XmpMetadata(XName XName, string Value) : IMetadata
{
    public string Name => XName.LocalName;
}
