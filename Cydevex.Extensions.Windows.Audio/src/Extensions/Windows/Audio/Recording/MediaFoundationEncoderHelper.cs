/*
 * Extension methods on a Media Foundation audio subtype Guid that build encoders. They query which
 * bitrates Media Foundation offers for a PCM format and snap the requested bitrate to the closest
 * one. They then construct either a whole-file encoder or a streaming encoder writing to a path.
 * The optional filter is passed to the encoder, which can use it to wrap its input provider.
 */
using NAudio.MediaFoundation;
using NAudio.Wave;
using NAudioWaveFormat = NAudio.Wave.WaveFormat;
using System.Linq;
using Cydevex.Extensions.Audio.Recording;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Windows.Audio.Wave;

namespace Cydevex.Extensions.Windows.Audio.Recording;

public static class MediaFoundationEncoderHelper
{
    public static IReadOnlyList<int> GetSupportedBitrate(this Guid guid, int sampleRate, int bits, int channel)
    {
        // The bits argument is not part of the query; only sample rate and channel count select
        // the list.
        return NAudio.Wave.MediaFoundationEncoder.GetEncodeBitrates(guid, sampleRate, channel);
    }

    public static IEncoder GetEncoder(
        this Guid guid,
        int bps,
        int sampleRate,
        int bitDepth,
        int channelCount,
        Func<IWaveProvider, IWaveProvider>? filter = null)
    {
        var waveFormat = new NAudioWaveFormat(sampleRate, bitDepth, channelCount);
        var bitrate = GetNearestBitrate(bps, guid.GetSupportedBitrate(sampleRate, bitDepth, channelCount));

        return new Wave.MediaFoundationEncoder(guid, waveFormat, bitrate, filter);
    }

    public static IStreamEncoder GetStreamEncoder(
        this Guid guid,
        string path,
        int bps,
        int sampleRate,
        int bitDepth,
        int channelCount,
        Func<IWaveProvider, IWaveProvider>? filter = null)
    {
        // 事前に開始しておかないと初回起動でCOMExceptionになる
        MediaFoundationApi.Startup();
        
        // Creates the parent directory before the stream encoder opens the file for writing.
        var filePath = path.AsFilePath().EnsureParentDirectoryExists();
        var rate = sampleRate;
        var bits = bitDepth;
        var channels = channelCount;
        var bitrates = guid.GetSupportedBitrate(rate, bits, channels);
        var bitrate = GetNearestBitrate(bps, bitrates);
        var format = new NAudioWaveFormat(rate, bits, channels);
        // Chooses the Media Foundation output media type matching the subtype, the PCM input
        // format and the snapped bitrate.
        var mediaType = NAudio.Wave.MediaFoundationEncoder.SelectMediaType(guid, format, bitrate);
        return new MediaFoundationStreamEncoder(
            mediaType,
            filePath.GetWritePathOrThrow(),
            format,
            filter);
    }

    /// <summary>
    /// Returns the first entry with the smallest absolute difference, so ties go to the earlier
    /// entry. For example, 192000 against [160000, 224000] is 32000 from both, and 160000 wins. An
    /// empty list makes Min throw InvalidOperationException.
    /// </summary>
    public static int GetNearestBitrate(int requestBps, IReadOnlyList<int> bitrates)
    {
        var diff = bitrates.Min(c => Math.Abs(c - requestBps));
        return bitrates.First(c => Math.Abs(c - requestBps) == diff);
    }
}
