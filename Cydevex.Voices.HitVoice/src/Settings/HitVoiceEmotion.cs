/*
 * Emotions the voice can speak with. Normal is the zero value and the default.
 */
using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.Voices.HitVoice.Settings;

public enum HitVoiceEmotion
{
	[EnumDisplayName("平静")]		Normal,
	[EnumDisplayName("怒り")]		Anger,
	[EnumDisplayName("喜び")]		Joy,
	[EnumDisplayName("悲しみ")]	Sad,
}
