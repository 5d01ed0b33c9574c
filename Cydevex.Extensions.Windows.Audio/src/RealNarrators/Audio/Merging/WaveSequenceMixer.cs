/*
 * Mixes a set of sources into one 16-bit WAV file: each source is converted to a shared format,
 * delayed by its offset, and summed by a MixingSampleProvider before writing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using Cydevex.Extensions.Audio.Wave;
using Cydevex.Extensions.Windows.Audio.Wave;

namespace Cydevex.RealNarrators.Audio.Merging;

public static class WaveSequenceMixer
{
    public static string Merge(IEnumerable<WaveMixSource> source, string dest, CancellationToken token)
    {
        WaveFormat wf;
        using (var resource = new CompositeDisposable())
        {
            wf = new WaveFormat();

            // The default WaveFormat is 44.1 kHz 16-bit stereo, so AverageBytesPerSecond / 100 is
            // 176400 / 100 = 1764.
            var triallableProvider =
                new MinimumCountSampleProvider(new MixingSampleProvider(source.Select(x => AttensionAudio(x, wf))),
                    wf.AverageBytesPerSecond / 100);

            WaveFileWriter.CreateWaveFile16(dest, triallableProvider);
            return dest;
        }
    }

    internal static ISampleProvider AttensionAudio(WaveMixSource x, WaveFormat wf)
    {
        // MixingSampleProvider needs all of its inputs in one format, hence the shared wf.
        return new DelayWaveProvider(new ConcatFileWaveProvider(x.Wave, wf), x.Offset).ToSampleProvider();
    }
}
