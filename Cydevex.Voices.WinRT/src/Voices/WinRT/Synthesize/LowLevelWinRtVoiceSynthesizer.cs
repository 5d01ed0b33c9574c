/*
 * Turns text, with setting changes between segments, into raw audio through a chain of concurrent
 * stages joined by pipes. SynthesizeCore writes the WinRT synthesizer output into the decoder pipe
 * and publishes its content type. DecodeAsync picks a decoder from that type and publishes the
 * resulting WaveFormat to the shared bag. The optional time-stretch and low-pass stages each wait
 * for that format, and a final copy drains the last pipe into the caller's buffer writer. Each
 * stage completes its writer on success and on failure, and each decode path publishes a format,
 * so later stages are not left waiting.
 */
using System;
using System.Buffers;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipelines;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Cydevex.Extensions.Audio.Wave;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Threading;
using NAudio.Wave;
using Windows.Media.SpeechSynthesis;
using Windows.Storage.Streams;
using LockBag = Cydevex.Extensions.Threading.LockBag<NAudio.Wave.WaveFormat>;

namespace Cydevex.Voices.WinRT.Synthesize
{
    public static class LowLevelWinRtVoiceSynthesizer
    {
        /// <summary>
        /// 音声合成
        /// </summary>
        /// <param name="text">読み上げるテキスト</param>
        /// <param name="settings">喋り方の設定</param>
        /// <param name="writer">合成した音声の書き込み先</param>
        /// <param name="cancellationToken">キャンセレーション</param>
        public static Task Synthesize(string text, WinRtSetting settings, IBufferWriter<byte> writer, LockBag formatChannel, CancellationToken cancellationToken)
        {
            // Wraps the text as a single text source and runs the same pipeline.
            return Synthesize(new[] { new WinRtSynthesizeSource(text) }, settings, writer, formatChannel, cancellationToken);
        }

        /// <summary>
        /// 音声合成
        /// </summary>
        /// <param name="source">読み上げるWinRtSynthesizeSourceのソース</param>
        /// <param name="settings">喋り方の設定</param>
        /// <param name="writer">合成した音声の書き込み先</param>
        /// <param name="cancellationToken">キャンセレーション</param>
        public static async Task Synthesize(IEnumerable<WinRtSynthesizeSource> source, WinRtSetting settings, IBufferWriter<byte> writer, LockBag formatChannel, CancellationToken cancellationToken)
        {
            var toDecoderPipe = new Pipe();
            // The time-stretch stage gets a pipe only when the ratio differs from 1.0 by more than
            // 0.01, so a Fast of 1.005 adds no stretch stage.
            var toFastPipe = Math.Abs(settings.Fast - 1.0) > 0.01 ? new Pipe() : null;
            var toHighCutPipe = settings.HighCutFilter ? new Pipe() : null;
            var toSinkPipe = new Pipe();

            // Carries the content type of the first synthesized segment from the synthesizer to
            // the decoder, which waits on it before choosing a decode path.
            var formatBag = new LockBag<string>();

            var synthesizeTask = Task.Run(() => SynthesizeCore(source, settings, toDecoderPipe.Writer, formatBag, cancellationToken), cancellationToken);
            // The decoder writes into the first stage that exists: the stretch pipe, else the
            // high-cut pipe, else the sink pipe.
            var decodeTask = Task.Run(() => DecodeAsync(toDecoderPipe.Reader, (PipeWriter?)toFastPipe?.Writer ?? toHighCutPipe?.Writer ?? toSinkPipe.Writer, formatBag, formatChannel, settings, cancellationToken), cancellationToken);
            // These stage tasks are started even when their pipe is null. In that case they return
            // at once, and the stage before them writes straight past them.
            var fastTask = Task.Run(() => FastModeAsync(settings.Fast, toFastPipe?.Reader, toHighCutPipe?.Writer ?? toSinkPipe.Writer, formatChannel, cancellationToken), cancellationToken);
            var lowCutTask = Task.Run(() => HighCut(toHighCutPipe?.Reader, toSinkPipe.Writer, formatChannel, cancellationToken), cancellationToken);
            var copy = Task.Run(() => toSinkPipe.Reader.CopyToAsync(writer, cancellationToken), cancellationToken);

            // Completes when every stage has finished and rethrows any stage's exception.
            await Task.WhenAll(synthesizeTask, decodeTask, fastTask, lowCutTask, copy).ConfigureAwait(false);
        }

        private static async Task SynthesizeCore(IEnumerable<WinRtSynthesizeSource> source, WinRtSetting settings, PipeWriter writer, LockBag<string> format, CancellationToken cancellationToken)
        {
            // A synthesizer is created for each call, so its options are set on every call.
            using var speechSynthesizer = new SpeechSynthesizer();
            speechSynthesizer.Options.AudioVolume = settings.Volume;
            speechSynthesizer.Options.AudioPitch = settings.Pitch;
            speechSynthesizer.Options.SpeakingRate = settings.Rate;
            speechSynthesizer.Voice = GetVoice(settings.Id).VoiceInformation;

            // A single 128 KiB pooled buffer is reused for every read of every segment.
            var readBuffer = ArrayPool<byte>.Shared.Rent(128 * 1024);
            // Stays true until a content type has been published. The success path and the catch
            // path both use it so that the type is set once.
            var first = true;
            try
            {
                // Holds the current setting with all diffs seen so far applied. Each diff is
                // layered onto this value, not onto the original settings.
                var setting = settings;

                foreach (var synthesizeSource in source)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    if (synthesizeSource.IsText)
                    {
                        var text = synthesizeSource.Text;
                        var synthesized = await speechSynthesizer.SynthesizeTextToStreamAsync(text);
                        // Every segment comes as a complete wav file. The decoder reads only the
                        // first header, so the headers of later segments are dropped here.
                        var skipHeader = !first && synthesized.ContentType == "audio/wav";
                        try
                        {
                            if (first)
                            {
                                // Only the first segment's content type is published, and the
                                // decoder path is chosen from it for the whole stream.
                                await format.SetValue(synthesized.ContentType).ConfigureAwait(false);
                                first = false;
                            }

                            for (; ; )
                            {
                                // Reads at most one buffer's worth. The returned IBuffer is copied
                                // to an array before it is written to the pipe.
                                var readAsync = await synthesized.ReadAsync(readBuffer.AsBuffer(), (uint)readBuffer.Length, InputStreamOptions.None);
                                if (readAsync is not null)
                                {
                                    var bytes = readAsync.ToArray();
                                    // Header stripping applies only to the first chunk read from a
                                    // later segment, so the data of following segments is appended
                                    // after the first segment's header.
                                    writer.Write(skipHeader ? bytes.AsSpan(GetDataOffset(bytes)) : bytes);
                                    skipHeader = false;
                                }

                                // The loop ends once the stream position reaches its size. An
                                // empty stream ends after a single read.
                                if (synthesized.Position == synthesized.Size)
                                {
                                    break;
                                }
                            }
                        }
                        finally
                        {
                            synthesized.Dispose();
                        }
                    }

                    // A source can carry text and a setting at once. Its text is spoken with the
                    // previous setting, and the new setting applies only to the sources after it.
                    if (synthesizeSource.IsSetting)
                    {
                        setting = synthesizeSource.Setting!.Apply(setting);
                        speechSynthesizer.Options.AudioVolume = setting.Volume;
                        speechSynthesizer.Options.AudioPitch = setting.Pitch;
                        speechSynthesizer.Options.SpeakingRate = setting.Rate;
                        speechSynthesizer.Voice = GetVoice(setting.Id).VoiceInformation;
                    }
                }

                // With no text sources, "audio/wav" is still published so the decoder does not
                // wait forever. The decoder then sees empty input.
                if (first)
                {
                    await format.SetValue("audio/wav").ConfigureAwait(false);
                }
                await writer.CompleteAsync().ConfigureAwait(false);
            }
            catch
            {
                // On failure the type is still published and the writer is completed without the
                // exception, so the decoder unblocks. The exception is then rethrown to WhenAll.
                if (first)
                {
                    await format.SetValue("audio/wav").ConfigureAwait(false);
                }
                await writer.CompleteAsync().ConfigureAwait(false);
                throw;
            }
            finally
            {
                // The buffer goes back to the pool on every path, after the pipe writer has been
                // completed.
                ArrayPool<byte>.Shared.Return(readBuffer, false);
            }
        }

        /// <summary>
        /// 現在インストールされているボイスのリストを取得します
        /// </summary>
        public static IEnumerable<WinRtVoice> Voices()
        {
            // Builds a new wrapper for each installed voice on every call, so GetVoice scans the
            // whole list each time.
            return SpeechSynthesizer.AllVoices.Select(vi => new WinRtVoice(vi));
        }

        /// <summary>
        /// 既定のボイスを取得します
        /// </summary>
        public static WinRtVoice DefaultVoice()
        {
            return new WinRtVoice(SpeechSynthesizer.DefaultVoice);
        }

        /// <summary>
        /// IDからボイスを取得します
        /// </summary>
        public static WinRtVoice GetVoice(string id)
        {
            // An unknown id falls back to the default voice instead of failing.
            return Voices().FirstOrDefault(x => x.Id == id) ?? DefaultVoice();
        }


        #region Decode

        private static async Task DecodeAsync(PipeReader reader, PipeWriter writer, IReadonlyLockBag<string> format, LockBag waveFormat, WinRtSetting settings, CancellationToken cancellationToken)
        {
            try
            {
                // Compatible mode goes to Media Foundation without waiting for the content type.
                if (settings.AlwaysUseCompatibleDecodeMode)
                {
                    await DecodeAsyncOnAv(reader, writer, waveFormat, cancellationToken);
                    return;
                }

                // Waits until SynthesizeCore publishes the content type, which it does even when
                // it fails or has no text.
                var getValue = await format.GetValue();
                switch (getValue)
                {
                    case "audio/wav":
                        // Wav output is parsed directly, and its samples are passed on unchanged.
                        await DecodeNaAsync(reader, writer, waveFormat, cancellationToken);
                        return;

                    default:
                        // Every other content type is decoded by Media Foundation.
                        await DecodeAsyncOnAv(reader, writer, waveFormat, cancellationToken);
                        return;
                }
            }
            catch (Exception e)
            {
                // The decoder may have published the format already, and a second SetValue throws.
                try { await waveFormat.SetValue(new WaveFormat()).ConfigureAwait(false); } catch (ChannelClosedException) { }
                // Completing with the exception makes the next stage's reads fail instead of
                // ending normally.
                await writer.CompleteAsync(e).ConfigureAwait(false);
                throw;
            }
        }

        #endregion

        #region Fast mode

        private static async Task FastModeAsync(float ratio, PipeReader? reader, PipeWriter? writer, IReadonlyLockBag<WaveFormat> bag, CancellationToken cancellationToken)
        {
            if (reader is null || writer is null)
            {
                await Task.CompletedTask;
                return;
            }

            // Waits for the decoder's format, since the stretcher needs the sample rate.
            var waveFormat = await bag.GetValue();

            try
            {
                // Runs synchronously on this task until the stretcher returns.
                PipePicolaTimeStretcher.Stretch(reader, writer, ratio, waveFormat.SampleRate);
            }
            catch (Exception e)
            {
                await writer.CompleteAsync(e).ConfigureAwait(false);
                throw;
            }

            // Completes normally so that the next stage sees the end of the stream.
            await writer.CompleteAsync(null)
                .ConfigureAwait(false);
        }

        #endregion

        #region High cut

        private static async Task HighCut(PipeReader? reader, PipeWriter? writer, IReadonlyLockBag<WaveFormat> bag, CancellationToken cancellationToken)
        {
            if (reader is null || writer is null)
                {
                await Task.CompletedTask;
                return;
            }

            // Waits for the decoder's format, since the filter needs the sample rate.
            var waveFormat = await bag.GetValue();

            try
            {
                // Streams from reader to writer at the decoded sample rate, passing 6000 and 0.3f
                // to the filter.
                Filter.LowPassFilter(reader, writer, waveFormat.SampleRate, 6000, 0.3f);
            }
            catch (Exception e)
            {
                await writer.CompleteAsync(e).ConfigureAwait(false);
                throw;
            }

            await writer.CompleteAsync(null)
                .ConfigureAwait(false);
        }

        #endregion

        /// <summary>
        /// Writes every segment of each read into the buffer writer, then marks it all consumed. It
        /// stops on cancellation or when the writer side completes.
        /// </summary>
        private static async ValueTask CopyToOut(PipeReader pipeReader, IBufferWriter<byte> bufferWriter, CancellationToken token)
        {
            ReadResult result;
            do
            {
                result = await pipeReader.ReadAsync(token)
                    .ConfigureAwait(false);
        
                foreach (var memory in result.Buffer)
                {
                    bufferWriter.Write(memory.Span);
                }
        
                // Consuming the whole buffer makes the next ReadAsync wait for new data instead of
                // returning the same bytes again.
                pipeReader.AdvanceTo(result.Buffer.End);
        
                if (result.IsCanceled)
                {
                    return;
                }
            } while (!result.IsCompleted);
        }

        internal static async Task DecodeAsyncOnAv(PipeReader reader, PipeWriter writer, LockBag waveFormat, CancellationToken cancellationToken)
        {
            // The whole encoded stream is gathered here first. The decoder is built only after the
            // input completes, over this single seekable stream.
            await using var ms = new MemoryStream(8000);

            while (true)
            {
                var result = await reader.ReadAsync(cancellationToken)
                    .ConfigureAwait(false);
                foreach (var memory in result.Buffer)
                {
                    await ms.WriteAsync(memory, cancellationToken)
                        .ConfigureAwait(false);
                }

                if (result.IsCanceled)
                {
                    break;
                }

                reader.AdvanceTo(result.Buffer.End);
                // Keeps reading until the writer side completes; only then does decoding start.
                if (!result.IsCompleted)
                {
                    continue;
                }

                // Rewinds so the decoder reads from the start of the collected bytes.
                ms.Seek(0, SeekOrigin.Begin);
                // Empty input still publishes a default WaveFormat, so the stages waiting on the
                // bag can start and then see an empty stream.
                if (ms.Length <= 0L)
                {
                    await waveFormat.SetValue(new WaveFormat())
                        .ConfigureAwait(false); // 適当
                    await writer.CompleteAsync()
                        .ConfigureAwait(false);
                    return;
                }

                var decoder = new StreamMediaFoundationReader(ms);

                // The format is published before any samples are written, so later stages can set
                // up before data arrives.
                await waveFormat.SetValue(decoder.WaveFormat)
                    .ConfigureAwait(false);

                while(true)
                {
                    // The decoder fills the writer's memory directly. Each chunk is advanced by
                    // the count read and flushed, so later stages get data while decoding goes on.
                    var ll = writer.GetMemory();
                    var l = await decoder.ReadAsync(ll, cancellationToken)
                        .ConfigureAwait(false);
                    if (l <= 0)
                    {
                        break;
                    }

                    writer.Advance(l);
                    await writer.FlushAsync(cancellationToken)
                        .ConfigureAwait(false);
                }

                await writer.CompleteAsync()
                    .ConfigureAwait(false);
                break;
            }
        }

        internal static async Task DecodeNaAsync(PipeReader reader, PipeWriter writer, LockBag waveFormat, CancellationToken cancellationToken)
        {
            // Reads the 12-byte RIFF header: the "RIFF" id, the size and "WAVE".
            var data = await reader.ReadAtLeastAsync(12, cancellationToken)
                .ConfigureAwait(false);
            // Input shorter than the header publishes a default format and ends the stream, so
            // later stages do not block.
            if (data.Buffer.Length < 12)
            {
                await waveFormat.SetValue(new WaveFormat())
                    .ConfigureAwait(false); // 適当
                await writer.CompleteAsync()
                    .ConfigureAwait(false);
                return;
            }

            var masterChunk = data.Buffer.Slice(0, 12);
            reader.AdvanceTo(masterChunk.End);

            // 26 bytes are the fmt chunk id and size (8) plus the 18-byte format block, which ends
            // with cbSize.
            var formatChunk = await reader.ReadAtLeastAsync(26, cancellationToken)
                .ConfigureAwait(false);
            if (formatChunk.Buffer.Length < 26)
            {
                await waveFormat.SetValue(new WaveFormat())
                    .ConfigureAwait(false); // 適当
                await writer.CompleteAsync()
                    .ConfigureAwait(false);
                return;
            }

            var fmtChunk = formatChunk.Buffer.Slice(0, 26);
            var decoded = ReadFmtChunc(fmtChunk);
            // Only the sample rate, bit depth and channel count are taken from the fmt chunk.
            await waveFormat.SetValue(new WaveFormat(decoded.nSamplePerSec, decoded.nBitsPerSample, decoded.nChannelsl))
                .ConfigureAwait(false);

            // Skips the 26 bytes plus cbSize extra format bytes. With cbSize 0 this advances
            // exactly 26 bytes.
            var dataPos = formatChunk.Buffer.Slice(0, fmtChunk.Length + decoded.cbSize);
            reader.AdvanceTo(dataPos.End);

            // The next 8 bytes are read as the data chunk header: a 4-byte id and a 4-byte size.
            var dataChunk = await reader.ReadAtLeastAsync(8, cancellationToken)
                .ConfigureAwait(false);
            // A stream that ends before this header publishes no data, but the format has already
            // been set, so later stages still start.
            if (dataChunk.Buffer.Length < 8)
            {
                await writer.CompleteAsync()
                    .ConfigureAwait(false);
                return;
            }

            var idc = dataChunk.Buffer.Slice(0, 4);
            var isc = dataChunk.Buffer.Slice(4, 4);
            var dataSize = ReadDataChunkSize(isc);
            // Consumes the data chunk header, so everything read after this point is sample data.
            reader.AdvanceTo(isc.End);

            // Copies every remaining byte unchanged into the writer until the synthesizer
            // completes its pipe.
            ReadResult result;
            do
            {
                result = await reader.ReadAsync(cancellationToken)
                    .ConfigureAwait(false);
                if (result.IsCanceled) {
                    await writer.CompleteAsync()
                        .ConfigureAwait(false);
                    return;
                }

                if (result.Buffer.Length <= 0)
                {
                    continue;
                }

                foreach (var buffer in result.Buffer)
                {
                    writer.Write(buffer.Span);
                }

                reader.AdvanceTo(result.Buffer.End);
            } while(!result.IsCompleted);
            
            await writer.CompleteAsync()
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Copies the 26 bytes into contiguous pooled memory and reinterprets them as FmtChunc. The
        /// fields come out in machine byte order, which matches the little-endian wav layout on
        /// little-endian hosts.
        /// </summary>
        private static FmtChunc ReadFmtChunc(ReadOnlySequence<byte> buffer)
        {
            using var mem1 = MemoryPool<byte>.Shared.Rent(26);
            buffer.CopyTo(mem1.Memory.Span);
            return MemoryMarshal.Read<FmtChunc>(mem1.Memory.Span);
        }

        /// <summary>
        /// Explicit offsets mirror the fmt chunk: a 4-byte id, a 4-byte size, then the format
        /// fields, 26 bytes in all with no padding.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack = 1)]
        private readonly struct FmtChunc
        {
            [FieldOffset(0)]
            public readonly byte chId1;
            [FieldOffset(1)]
            public readonly byte chId2;
            [FieldOffset(2)]
            public readonly byte chId3;
            [FieldOffset(3)]
            public readonly byte chId4;
            [FieldOffset(4)]
            public readonly int chSize;
            [FieldOffset(8)]
            public readonly short wFormatTag;
            [FieldOffset(10)]
            public readonly short nChannelsl;
            [FieldOffset(12)]
            public readonly int nSamplePerSec;
            [FieldOffset(16)]
            public readonly int nAvgBytesPerSec;
            [FieldOffset(20)]
            public readonly short nBlockAlign;
            [FieldOffset(22)]
            public readonly short nBitsPerSample;
            [FieldOffset(24)]
            public readonly short cbSize;
        }

        /// <summary>
        /// Offset of the samples in a wav file that starts at bytes[0]: the chunks after the 12-byte
        /// RIFF header are skipped up to the end of the "data" chunk header.
        /// </summary>
        private static int GetDataOffset(byte[] bytes)
        {
            var offset = 12;
            while (offset + 8 <= bytes.Length)
            {
                // Each chunk header is a 4-byte id followed by a 4-byte little-endian body length.
                var size = BinaryPrimitives.ReadInt32LittleEndian(bytes.AsSpan(offset + 4, 4));
                if (bytes.AsSpan(offset, 4).SequenceEqual("data"u8))
                {
                    return offset + 8;
                }

                // Jumps to the next chunk header. For example, after the 12-byte header a "fmt "
                // chunk of size 16 moves the offset to 36, and a "data" id there returns 44.
                offset += 8 + size;
            }

            // With no "data" chunk inside the bytes, the offset is clamped so the caller slices an
            // empty span rather than going out of range.
            return Math.Min(offset, bytes.Length);
        }

        /// <summary>
        /// Reads the 4 bytes as an int in machine byte order, using pooled memory to flatten a
        /// possibly split sequence.
        /// </summary>
        internal static int ReadDataChunkSize(ReadOnlySequence<byte> buffer)
        {
            using var result = MemoryPool<byte>.Shared.Rent(4);
            buffer.CopyTo(result.Memory.Span);
            return MemoryMarshal.Read<int>(result.Memory.Span);
        }
    }
}
