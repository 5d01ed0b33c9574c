/*
 * Writes one slice of an audio file, with its samples scaled by a volume factor, to a 16-bit WAV
 * file and returns the destination path.
 */
using System;
using System.Threading;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using Cydevex.Extensions.Audio.Wave;

namespace Cydevex.RealNarrators.Audio.Cutting;

public static class AudioCutter
{
    public static string CutAudio(string file, string dest, TimeSpan offset, TimeSpan length, float volume)
    {
        using (MediaFoundationReader reader = new MediaFoundationReader(file))
        {
            // For example, an offset of 2 s and a length of 3 s write the audio from 2 s to 5 s of
            // the input.
            var volumeProvider = new VolumeSampleProvider(
                new OffsetSampleProvider(new LoopWaveStream(reader, CancellationToken.None).ToSampleProvider())
                { SkipOver = offset, Take = length }) { Volume = volume };
            VolumeSampleProvider copy = volumeProvider;
            WaveFileWriter.CreateWaveFile16(dest, copy);
            return dest;
        }
    }
}
