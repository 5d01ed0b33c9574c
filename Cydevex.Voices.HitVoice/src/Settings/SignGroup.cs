/*
 * Groups that symbols are sorted into, each with a Japanese name. The underlying type is stated as
 * int, and values run from 0 for Shapes to 9 for Descriptions.
 */
using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.Voices.HitVoice.Settings;

public enum SignGroup : int
{
	[EnumDisplayName("図形")]	Shapes,
	[EnumDisplayName("数字")]	Numbers,
	[EnumDisplayName("単位")]	Units,
	[EnumDisplayName("年号")]	Eras,
	[EnumDisplayName("省略")]	Abbreviations,
	[EnumDisplayName("罫線")]	BoxDrawing,
	[EnumDisplayName("数学")]	Mathematics,
	[EnumDisplayName("括弧")]	Brackets,
	[EnumDisplayName("絵文字")]	Emoji,
	[EnumDisplayName("記述")]	Descriptions
}
