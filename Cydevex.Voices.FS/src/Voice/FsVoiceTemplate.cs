/*
 * Pairs a voice name and description with its wave file and sample rate.
 */
namespace Cydevex.Voices.FS.Voice;

public record FsVoiceTemplate(string Name, string FileName, string Description, int SampleRate);
