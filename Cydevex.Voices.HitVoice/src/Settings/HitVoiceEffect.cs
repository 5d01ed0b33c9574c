/*
 * Sound effects for the voice. None is the zero value and so the default.
 */
using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.Voices.HitVoice.Settings;

public enum HitVoiceEffect
{
	[EnumDisplayName("なし")]		None,
	[EnumDisplayName("エコー")]		Echo,
	[EnumDisplayName("ロボット")]	Robot,
}
