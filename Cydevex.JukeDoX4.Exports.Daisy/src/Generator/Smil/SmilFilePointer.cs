/*
 * Wraps a shared SMIL model and a key; appending a text/audio pair adds it to the model and
 * returns a new pointer that also holds the element just added.
 */
using Cydevex.JukeDoX4.Exports.Daisy.Generator.Audio;
using Cydevex.JukeDoX4.Exports.Daisy.Generator.Text;

namespace Cydevex.JukeDoX4.Exports.Daisy.Generator.Smil;

public sealed record SmilFilePointer
{
    public SmilFilePointer(Daisy2SmilModel model, string key, Daisy2SmilElementModel? element = null)
    {
        Model = model;
        Key = key;
        Element = element;
    }

    public Daisy2SmilModel Model { get; }

    public string Key { get; }

    public Daisy2SmilElementModel? Element { get; }

    public SmilFilePointer AppendSmil(AudioFilePointer audioBind, XhtmlFilePointer textBind)
    {
        var elementModel = Model.Add(audioBind, textBind);
        // Model and Key carry over, so every pointer sharing the model writes into the same SMIL
        // file.
        return new SmilFilePointer(Model, Key, elementModel);
    }
}
