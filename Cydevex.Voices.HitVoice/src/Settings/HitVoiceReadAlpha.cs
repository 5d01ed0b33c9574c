/*
 * Choices for how alphabetic text is read: judged automatically, only in unknown words, or for all
 * alphabet.
 */
using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.Voices.HitVoice.Settings;


public enum HitVoiceReadAlpha
{
	[EnumDisplayName("自動判定")]		Auto,
	[EnumDisplayName("未知語アルファベット")]	Unknown,
	[EnumDisplayName("全アルファベット")]	All,
}
