/*
 * Ties one SMIL entry's audio and XHTML pointers to an id.
 */
using Cydevex.JukeDoX4.Exports.Daisy.Generator.Audio;
using Cydevex.JukeDoX4.Exports.Daisy.Generator.Text;

namespace Cydevex.JukeDoX4.Exports.Daisy.Generator.Smil;

public sealed record Daisy2SmilElementModel(AudioFilePointer Audio, XhtmlFilePointer Xhtml, Uri BaseUri, string Id)
{
    /// <summary>
    /// BaseUri must be absolute; the "#id" fragment replaces any fragment it has.
    /// </summary>
    public Uri Uri => new(BaseUri, "#" + Id);
}
