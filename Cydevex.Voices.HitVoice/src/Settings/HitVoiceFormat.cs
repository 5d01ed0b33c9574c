/*
 * Audio output formats that pair a sample rate, mono output and an encoding. The 8 and 16 kHz
 * entries come before the 11 and 22 kHz ones.
 */
namespace Cydevex.Voices.HitVoice.Settings;

public enum HitVoiceFormat
{
	Fmt8KhzMono8BitPcm,
	Fmt16KhzMono8BitPcm,
	Fmt8KhzMono16BitPcm,
	Fmt16KhzMono16BitPcm,
	Fmt8KhzMonoULaw,
	Fmt16KhzMonoULaw,
	Fm11KhzMono8BitPcm,
	Fmt22KhzMono8BitPcm,
	Fmt11KhzMono16BitPcm,
	Fmt22KhzMono16BitPcm,
	Fmt11KhzMonoULaw,
	Fmt22KhzMonoULaw,
}
