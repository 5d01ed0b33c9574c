/*
 * Produces silence as a zero-filled byte buffer sized for a duration in the given wave format,
 * which is 22050 Hz 16-bit mono unless one is supplied.
 */
using System;
using NAudio.Wave;

namespace Cydevex.Voices.Null
{
  public class NullVoiceControl
  {
    private readonly WaveFormat wf;

    public NullVoiceControl()
    {
      this.wf = new WaveFormat(22050,16,1);
    }
    public NullVoiceControl(WaveFormat wf)
    {
      this.wf = wf;
    }

    public SynthesizedData GetNullData(TimeSpan length)
    {
      // One second at the default format gives 44100 bytes.
      int msec = (int)length.TotalMilliseconds;
      byte[] wave = new byte[wf.ConvertLatencyToByteSize(msec)];
      return new SynthesizedData()
      {
        WaveBuffer = wave
      };
    }
  }
}
