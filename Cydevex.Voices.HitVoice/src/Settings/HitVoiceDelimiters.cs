/*
 * Bit flags for the marks and line breaks at which text can be split. Any set of them can be
 * combined into one value with |.
 */
using System;

using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.Voices.HitVoice.Settings;

[Flags]
public enum HitVoiceDelimiters
{
	[EnumDisplayName("句点(。)")]		句点 = 0x0001,
	[EnumDisplayName("読点(、)")]		読点 = 0x0002,
	[EnumDisplayName("疑問符(?)")]	疑問符 = 0x0004,
	[EnumDisplayName("感嘆符(!)")]	感嘆符 = 0x0008,
	[EnumDisplayName("カンマ(,)")]	カンマ = 0x0010,
	[EnumDisplayName("ピリオド(.)")]	ピリオド = 0x0020,
	/// <summary>
	/// 改行 and 連続改行 are separate bits, so a single line break and a run of breaks can be chosen
	/// independently.
	/// </summary>
	[EnumDisplayName("改行")]			改行 = 0x0040,
	[EnumDisplayName("連続改行")]		連続改行 = 0x0080,
}
