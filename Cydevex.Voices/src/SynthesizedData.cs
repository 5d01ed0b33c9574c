/*
 * Carries the raw bytes of one piece of synthesized audio.
 */
namespace Cydevex.Voices
{
    public class SynthesizedData
    {
        public byte[] WaveBuffer { get; set; }
    }
}
