/*
 * Holds synthesized audio bytes plus an optional format description.
 */
using System.Speech.AudioFormat;

namespace Cydevex.Voices.Sapi.Synthesize;

public sealed record LowLevelSpeechResult(byte[] Data, SpeechAudioFormatInfo? AudioFormatInfo)
{
}
