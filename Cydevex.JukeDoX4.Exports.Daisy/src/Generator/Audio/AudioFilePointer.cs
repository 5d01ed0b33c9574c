/*
 * Wraps an audio model and a key; appending audio returns a new pointer that also holds the entry
 * the model produced.
 */
using Cydevex.Voices.TokenHandlers;

namespace Cydevex.JukeDoX4.Exports.Daisy.Generator.Audio;

public sealed record AudioFilePointer
{
    public AudioFilePointer(Daisy2AudioModel model, string key, Daisy2AudioElement? audioWriterEntry = null)
    {
        Model = model;
        Key = key;
        AudioWriterEntry = audioWriterEntry;
    }

    public Daisy2AudioModel Model { get; }

    public string Key { get; }

    public Daisy2AudioElement? AudioWriterEntry { get; }

    public AudioFilePointer AppendAudio(IAudioData[] daisy2Audio)
    {
        var model = Model.Add(daisy2Audio);
        // The new pointer keeps the same Model and Key, so the model stays shared and this pointer
        // is left unchanged.
        return new AudioFilePointer(Model, Key, model);
    }
}
