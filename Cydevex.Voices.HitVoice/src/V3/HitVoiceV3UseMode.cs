using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.Voices.HitVoice.V3;

/// <summary>
/// Number of voices the V3 edition allows; None means the feature is unsupported.
/// </summary>
public enum HitVoiceV3UseMode
{
	[EnumDisplayName("サポートされていません")]	None,
	[EnumDisplayName("2音声")]				Use2,
	[EnumDisplayName("10音声")]				Use10,
	/// <summary>
	/// Names the callers use for the same modes: the grade's 2 gives Use, its 10 Restrict, anything
	/// else Disable (Off).
	/// </summary>
	[EnumDisplayName("2音声")]				Use = Use2,
	[EnumDisplayName("10音声")]				Restrict = Use10,
	[EnumDisplayName("サポートされていません")]	Disable = None,
	[EnumDisplayName("サポートされていません")]	Off = None,
}
