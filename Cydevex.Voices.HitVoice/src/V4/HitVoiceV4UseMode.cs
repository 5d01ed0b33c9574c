using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.Voices.HitVoice.V4;

/// <summary>
/// Values equal the number of voices, unlike V3, where the values are positional.
/// </summary>
public enum HitVoiceV4UseMode
{
	[EnumDisplayName("サポートされていません")]	None	= 0,
	[EnumDisplayName("2音声")]	Use2	= 2,
	/// <summary>
	/// Names the callers use for the same modes: the grade's 2 gives Use, anything else Disable (Off).
	/// </summary>
	[EnumDisplayName("2音声")]	Use = Use2,
	[EnumDisplayName("サポートされていません")]	Disable = None,
	[EnumDisplayName("サポートされていません")]	Off = None,
}
