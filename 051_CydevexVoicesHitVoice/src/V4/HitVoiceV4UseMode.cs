using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.Voices.HitVoice.V4;

/// <summary>
/// Values equal the number of voices, unlike V3, where the values are positional.
/// </summary>
public enum HitVoiceV4UseMode
{
	[EnumDisplayName("サポートされていません")]	None	= 0,
	[EnumDisplayName("2音声")]	Use2	= 2,
}
