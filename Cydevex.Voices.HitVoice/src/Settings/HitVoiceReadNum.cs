/*
 * Choices for reading digits: automatic, as a number with place values, or digit by digit, as 123
 * shows.
 */
using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.Voices.HitVoice.Settings;

public enum HitVoiceReadNum
{
	[EnumDisplayName("自動")]				Auto,
	[EnumDisplayName("123 → ひゃくにじゅうさん")]	KetaYomi,
	[EnumDisplayName("123 → いち に さん")]	BouYomi,
}
