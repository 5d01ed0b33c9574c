/*
 * Checks the audio helpers with generated 16 kHz mono 16-bit tones. Several time-stretch variants
 * (array, pipe and buffer-writer based) must change a clip's byte length by 1/ratio and must
 * return clips no longer than one window unchanged. The low-pass filter must give the same bytes
 * whether its input arrives whole or in odd-sized chunks. Other tests check that YIN finds a
 * tone's pitch, that trimming and the silence stream respect 16-bit sample edges, and that encoder
 * profiles round-trip through a WAV file and JSON. Tone is the shared source for almost every
 * test.
 */
using System.Buffers;
using System.IO.Pipelines;
using System.Text.Json;
using Cydevex.Extensions.Audio.Recording;
using Cydevex.Extensions.Audio.Wave;
using Cydevex.Extensions.Windows.Audio.Player;
using Cydevex.Extensions.Windows.Audio.Recording;
using NAudio.Wave;

namespace JukeDoX4.Tests.Foundation;

public class AudioTests
{
    /// <summary>
    /// Every tone, stretcher and filter call here uses this rate, so byte counts follow from it:
    /// one second is 16000 samples, or 32000 bytes.
    /// </summary>
    private const int SampleRate = 16000;

    /// <summary>
    /// Builds a sine of the given frequency as 16-bit samples in the machine's byte order. The peak
    /// of 8000 stays well inside the short range, so the cast never overflows. For example,
    /// Tone(150, 2) gives 32000 samples, which is 64000 bytes.
    /// </summary>
    private static byte[] Tone(double frequency, double seconds)
    {
        // The cast truncates, so 0.02 s gives exactly 320 samples.
        var samples = new short[(int)(SampleRate * seconds)];
        for (var i = 0; i < samples.Length; i++)
        {
            samples[i] = (short)(Math.Sin(2 * Math.PI * frequency * i / SampleRate) * 8000);
        }

        return samples.SelectMany(BitConverter.GetBytes).ToArray();
    }

    [Theory]
    [InlineData(2.0f)]
    [InlineData(0.5f)]
    public void Picola_time_stretch_changes_the_length_of_a_tone_by_the_ratio(float ratio)
    {
        var source = Tone(150, 2);

        var stretched = new PicolaTimeStretcher(new YinPitchDetection()).Stretch(source, SampleRate, ratio);

        // The target is the source bytes divided by the ratio, allowed within 5%: 64000 / 2 =
        // 32000 bytes, and 64000 / 0.5 = 128000 bytes.
        Assert.Equal(source.Length / ratio, stretched.Length, source.Length / ratio * 0.05);
        // An even length means the output holds only whole 16-bit samples.
        Assert.Equal(0, stretched.Length % 2);
    }

    private static byte[] PipeStretch(byte[] source, float ratio)
    {
        // A pause threshold of 0 turns off back-pressure, so the whole clip can be written on this
        // one thread before anything reads it.
        var pipe = new Pipe(new PipeOptions(pauseWriterThreshold: 0));
        pipe.Writer.Write(source);
        // Completing the writer first lets the synchronous reader see the end of the data after
        // the last byte.
        pipe.Writer.Complete();
        var output = new ArrayBufferWriter<byte>();

        PipePicolaTimeStretcher.Stretch(pipe.Reader, output, ratio, SampleRate);

        return output.WrittenSpan.ToArray();
    }

    [Theory]
    [InlineData(2.0f)]
    [InlineData(0.5f)]
    public void Pipe_picola_changes_the_length_by_the_ratio_and_keeps_the_end_of_the_tone(float ratio)
    {
        var source = Tone(150, 2);

        var stretched = PipeStretch(source, ratio);

        Assert.Equal(source.Length / ratio, stretched.Length, source.Length / ratio * 0.05);
        // The last 40 bytes (20 samples) must match byte for byte, so the end of the tone reaches
        // the output unaltered.
        Assert.Equal(source[^40..], stretched[^40..]);
    }

    [Theory]
    [InlineData(2.0f)]
    [InlineData(0.5f)]
    public void Picola_time_stretch_returns_a_clip_shorter_than_its_window_unchanged(float ratio)
    {
        // 0.02 s is 640 bytes, shorter than the 1064-byte window worked out in the next test.
        var source = Tone(150, 0.02);

        var writer = new ArrayBufferWriter<byte>();
        // The legacy variant writes into a buffer writer instead of returning an array, so its
        // result is read from the writer last.
        LegacyPicolaTimeStretcher.Stretch(source, writer, ratio, SampleRate);

        Assert.Equal(source, PipeStretch(source, ratio));
        Assert.Equal(source, new PicolaTimeStretcher(new YinPitchDetection()).Stretch(source, SampleRate, ratio));
        Assert.Equal(source, ArrayPicolaTimeStretcher16.Stretch(source, ratio, SampleRate));
        Assert.Equal(source, writer.WrittenSpan.ToArray());
    }

    [Theory]
    [InlineData(2.0f)]
    [InlineData(0.5f)]
    public void Picola_time_stretch_keeps_a_clip_of_exactly_one_window(float ratio)
    {
        // The window is two periods of 60 Hz: 2 * 266 samples at 16000 Hz.
        var source = Tone(150, 0.1)[..(2 * (SampleRate / 60) * 2)];

        var writer = new ArrayBufferWriter<byte>();
        LegacyPicolaTimeStretcher.Stretch(source, writer, ratio, SampleRate);

        // A clip of exactly one window is still returned unchanged by every variant.
        Assert.Equal(source, new PicolaTimeStretcher(new YinPitchDetection()).Stretch(source, SampleRate, ratio));
        Assert.Equal(source, ArrayPicolaTimeStretcher16.Stretch(source, ratio, SampleRate));
        Assert.Equal(source, writer.WrittenSpan.ToArray());
    }

    [Theory]
    [InlineData(1.05f)]
    [InlineData(0.95f)]
    public void Picola_time_stretch_changes_the_length_by_a_ratio_near_one(float ratio)
    {
        var source = Tone(150, 2);
        // For 1.05 the target is 64000 / 1.05, about 60952 bytes. The 1% tolerance is tighter than
        // the 5% change, so an unchanged 64000-byte output fails.
        var expected = source.Length / ratio;

        var writer = new ArrayBufferWriter<byte>();
        LegacyPicolaTimeStretcher.Stretch(source, writer, ratio, SampleRate);

        Assert.Equal(expected, new PicolaTimeStretcher(new YinPitchDetection()).Stretch(source, SampleRate, ratio).Length, expected * 0.01);
        Assert.Equal(expected, ArrayPicolaTimeStretcher16.Stretch(source, ratio, SampleRate).Length, expected * 0.01);
        Assert.Equal(expected, writer.WrittenCount, expected * 0.01);
        Assert.Equal(expected, PipeStretch(source, ratio).Length, expected * 0.01);
    }

    [Theory]
    [InlineData(2.0f)]
    [InlineData(0.5f)]
    public void Array_picola_stretches_a_tone_followed_by_unvoiced_noise_by_the_ratio(float ratio)
    {
        // The fixed seed makes the noise, and so the test, the same on every run.
        var random = new Random(1);
        // One second of random samples from -2000 to 1999, since Next excludes its upper bound:
        // 32000 bytes with no steady pitch.
        var noise = Enumerable.Range(0, SampleRate).SelectMany(_ => BitConverter.GetBytes((short)random.Next(-2000, 2000)));
        var source = Tone(150, 1).Concat(noise).ToArray();

        var stretched = ArrayPicolaTimeStretcher16.Stretch(source, ratio, SampleRate);

        // The total is 64000 bytes, so the target is 32000 bytes for ratio 2 and 128000 for 0.5.
        Assert.Equal(source.Length / ratio, stretched.Length, source.Length / ratio * 0.05);
    }

    [Fact]
    public async Task Low_pass_filter_gives_the_same_samples_when_reads_end_inside_a_sample()
    {
        // 0.5 s of a 3000 Hz tone is 8000 samples, 16000 bytes; the filter's result for the whole
        // input becomes the reference.
        var source = Tone(3000, 0.5);
        var whole = new Pipe(new PipeOptions(pauseWriterThreshold: 0));
        await whole.Writer.WriteAsync(source);
        await whole.Writer.CompleteAsync();
        var expected = new ArrayBufferWriter<byte>();
        Filter.LowPassFilter(whole.Reader, expected, SampleRate, 6000, 0.3f);
        // Each write waits until the filter has consumed it, so every read holds one 71-byte chunk.
        var chunked = new Pipe(new PipeOptions(pauseWriterThreshold: 1, resumeWriterThreshold: 1));
        var actual = new ArrayBufferWriter<byte>();
        // The filter runs on another task because each write below waits until the filter has read
        // it.
        var filtering = Task.Run(() => Filter.LowPassFilter(chunked.Reader, actual, SampleRate, 6000, 0.3f));

        // 71 is odd, so most chunk edges fall inside a 16-bit sample, and the filter must carry
        // the half sample into the next read.
        foreach (var chunk in source.Chunk(71))
        {
            await chunked.Writer.WriteAsync(chunk);
        }
        await chunked.Writer.CompleteAsync();
        // Awaiting the task also surfaces any exception from the filter before the bytes are
        // compared.
        await filtering;

        Assert.Equal(expected.WrittenSpan.ToArray(), actual.WrittenSpan.ToArray());
    }

    [Fact]
    public void Yin_detects_the_pitch_of_a_generated_tone()
    {
        // Byte pairs are turned back into shorts in the same order Tone wrote them: 1600 samples,
        // or 20 periods of 200 Hz.
        var samples = Tone(200, 0.1).Chunk(2).Select(x => BitConverter.ToInt16(x)).ToArray();

        var frequency = new YinPitchDetection().DetectPitchFrequency(samples, SampleRate);

        Assert.Equal(200, frequency, 2.0);
    }

    [Fact]
    public async Task Trimming_the_tail_drops_trailing_silent_samples_but_keeps_whole_samples()
    {
        // The last sound is sample 1 (bytes 01 00), followed by 150 silent samples.
        var sound = Tone(200, 0.1).Concat(new byte[] { 1, 0 }).ToArray();
        var pipe = new Pipe();
        // The clip plus 300 zero bytes goes in as 70-byte writes, so the silence does not arrive
        // as one block.
        foreach (var chunk in sound.Concat(new byte[300]).Chunk(70))
        {
            await pipe.Writer.WriteAsync(chunk);
        }
        await pipe.Writer.CompleteAsync();
        var output = new ArrayBufferWriter<byte>();

        await TrimSilenceFilter.TrimTail(pipe.Reader, output, 400);

        // The output must stop right after the last non-zero sample and keep its zero high byte,
        // never cutting a sample in half.
        Assert.Equal(sound, output.WrittenSpan.ToArray());
    }

    [Fact]
    public void Silence_wave_stream_zeroes_every_byte_of_an_odd_sized_16_bit_read()
    {
        using var silence = new SilenceWaveStream(TimeSpan.FromSeconds(1), new WaveFormat(SampleRate, 16, 1));
        // Ten 0xFF bytes show which bytes the read touched.
        var buffer = Enumerable.Repeat((byte)0xFF, 10).ToArray();

        // 6 bytes is three 16-bit samples at offset 0; the last four bytes must stay untouched.
        var read = silence.Read(buffer, 0, 6);

        Assert.Equal(6, read);
        Assert.All(buffer[..6], x => Assert.Equal(0, x));
        Assert.All(buffer[6..], x => Assert.Equal(0xFF, x));
    }

    [Fact]
    public async Task An_async_stream_encoder_writes_every_part_into_one_wav_file()
    {
        // A GUID file name keeps concurrent runs from sharing a file.
        var path = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.wav");
        var profile = WaveEncodeProfile.WavDefault;
        var format = new WaveFormat(profile.SampleRate, profile.Bits, profile.Channel);

        var first = new SilenceWaveStream(TimeSpan.FromMilliseconds(500), format);
        var second = new SilenceWaveStream(TimeSpan.FromMilliseconds(250), format);

        // The using block disposes the encoder before the file is opened for reading.
        await using (var encoder = await profile.GetAsyncStreamEncoder(path, CancellationToken.None))
        {
            await encoder.WriteAsync(first, CancellationToken.None);
            await encoder.WriteAsync(second, CancellationToken.None);
        }

        using (var reader = new WaveFileReader(path))
        {
            Assert.Equal(format, reader.WaveFormat);
            // The reader's length must equal both silence streams added together, which shows both
            // parts landed in the one file.
            Assert.Equal(first.Length + second.Length, reader.Length);
        }
        File.Delete(path);
    }

    [Fact]
    public void Encode_profiles_read_back_from_json_as_their_own_types()
    {
        // The resolver supplies the "$type" names that let an array of the interface be read back
        // as concrete types. Read-only properties are left out of the JSON.
        var options = new JsonSerializerOptions { IgnoreReadOnlyProperties = true, TypeInfoResolver = new CodecJsonTypeInfoResolver() };
        IEncodeProfile[] profiles =
        [
            MediaFoundationAacEncodeProfile.AacPreferred,
            MediaFoundationMp3EncodeProfile.Mp3Default,
            WaveEncodeProfile.WavCd,
        ];

        var json = JsonSerializer.Serialize(profiles, options);
        var read = JsonSerializer.Deserialize<IEncodeProfile[]>(json, options);

        Assert.Contains("\"$type\":\"mf_aac\"", json);
        // Element-wise equality confirms that each profile came back equal and in order.
        Assert.Equal(profiles, read);
    }

    [Fact]
    public void The_default_wave_out_device_is_the_wave_out_default()
    {
        Assert.Equal(WaveOutPlayerDevice.WaveOutDefault, new PlayerOption().WaveOutDevice);
    }
}
