/*
 * Builds a chain of wave providers on a base stream and reads from whichever one was added last.
 * The constructor adds a volume stage that outputs 32-bit IEEE float. Push wraps the current top
 * in a new provider, so each added stage consumes the output of the one before it. Read and
 * WaveFormat follow the top, while Length, Position and the times come from the base stream.
 */
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace Cydevex.Extensions.Audio.Wave;

public sealed class WaveProviderStack : WaveStream, IWaveProvider
{
    private readonly WaveStream _stream;
    private readonly Stack<IWaveProvider> _stack;
    private readonly VolumeSampleProvider _volumeSampleProvider;

    public WaveProviderStack(WaveStream stream, float volume = 1.0f)
    {
        _stream = stream;

        _stack = new Stack<IWaveProvider>();
        _stack.Push(_stream);

        var serSampleProvider = _stream.ToSampleProvider();
        _volumeSampleProvider = new VolumeSampleProvider(serSampleProvider)
        {
            Volume = volume
        };
        // From here on, the top emits 32-bit float bytes, so a stage pushed next receives float
        // data.
        var sampleToIEEEFloat32Provider = new SampleToWaveProvider(_volumeSampleProvider);
        _stack.Push(sampleToIEEEFloat32Provider);
    }

    public IWaveProvider Top => _stack.Peek();
    public override long Length => _stream.Length;
    public override long Position { get => _stream.Position; set => _stream.Position = value; }
    public override TimeSpan TotalTime => _stream.TotalTime;
    public override TimeSpan CurrentTime { get => _stream.CurrentTime; set => _stream.CurrentTime = value; }

    public float Volume {
        get => _volumeSampleProvider.Volume;
        set => _volumeSampleProvider.Volume = value;
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        return Top.Read(buffer, offset, count);
    }

    public override WaveFormat WaveFormat => Top.WaveFormat;

    /// <summary>
    /// The factory receives the current top and returns this, so calls chain, e.g. Push(p =&gt;
    /// A(p)).Push(p =&gt; B(p)) reads B over A over the volume stage.
    /// </summary>
    public WaveProviderStack Push(Func<IWaveProvider, IWaveProvider> factory)
    {
        var wp = factory(Top);
        _stack.Push(wp);
        return this;
    }
}
