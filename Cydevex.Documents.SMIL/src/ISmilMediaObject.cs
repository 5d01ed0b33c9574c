/*
 * Declares SMIL media element attributes; SourceRef resolves Src against BaseUri, or returns null
 * when Src is unset.
 */
using System;

namespace Cydevex.Documents.SMIL;

public interface ISmilMediaObject : ISmilItem, IXmlSerializable
{
    string Alt { get; set; }
    string Src { get; set; }
    string Title { get; set; }
    string Type { get; set; }

    public Uri SourceRef()
    {
        if (Src != null)
            return new Uri(BaseUri, Src);
        return null;
    }
}
