/*
 * Groups the elements of symbol text. First come the kana rows, with devoiced variants named with
 * a trailing U. Next come the contracted and foreign-sound rows, whose names end in y. Then come
 * markers for pronunciation, sentence end, accent, splitter, devoicing and pause, and last the
 * controls for speed, pitch and intonation. Values are implicit and follow declaration order: A is
 * 0, and adding a member in the middle renumbers every member after it.
 */
using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.Voices.HitVoice.Symbol
{
	public enum HitVoiceSymElementGroup
	{
		[EnumDisplayName("ア行")]		A,
		[EnumDisplayName("カ行")]		Ka,
		[EnumDisplayName("カ行無声化")]	KaU,
		[EnumDisplayName("サ行")]		Sa,
		[EnumDisplayName("サ行無声化")]	SaU,
		[EnumDisplayName("タ行")]		Ta,
		[EnumDisplayName("タ行無声化")]	TaU,
		[EnumDisplayName("ナ行")]		Na,
		[EnumDisplayName("ハ行")]		Ha,
		[EnumDisplayName("ハ行無声化")]	HaU,
		[EnumDisplayName("マ行")]		Ma,
		[EnumDisplayName("ヤ行")]		Ya,
		[EnumDisplayName("ラ行")]		Ra,
		[EnumDisplayName("ワ行")]		Wa,
		[EnumDisplayName("ガ行")]		Ga,
		[EnumDisplayName("ガ行")]		GaN,
		[EnumDisplayName("ザ行")]		Za,
		[EnumDisplayName("ダ行")]		Da,
		[EnumDisplayName("バ行")]		Ba,
		[EnumDisplayName("パ行")]		Pa,
		[EnumDisplayName("パ行無声化")]	PaU,

		/// <summary>
		/// Among these rows, SiyU is the only devoiced variant.
		/// </summary>
		[EnumDisplayName("ウァ")]		Uy,
		[EnumDisplayName("キャ行")]		Kiy,
		[EnumDisplayName("クァ行")]		Kuy,
		[EnumDisplayName("シャ行")]		Siy,
		[EnumDisplayName("シャ行無声化")]	SiyU,
		[EnumDisplayName("スィ")]		Suy,
		[EnumDisplayName("チャ行")]		Tiy,
		[EnumDisplayName("ツァ行")]		Tuy,
		[EnumDisplayName("ティ行")]		Tey,
		[EnumDisplayName("トゥ")]		Toy,
		[EnumDisplayName("ニャ行")]		Niy,
		[EnumDisplayName("ヒャ行")]		Hiy,
		[EnumDisplayName("ファ行")]		Huy,
		[EnumDisplayName("ミャ行")]		Miy,
		[EnumDisplayName("リャ行")]		Riy,
		[EnumDisplayName("ヴァ行")]		Vy,
		[EnumDisplayName("ギャ行")]		Giy,
		[EnumDisplayName("グァ行")]		Guy,
		[EnumDisplayName("ジャ行")]		Ziy,
		[EnumDisplayName("ズィ")]		Zuy,
		[EnumDisplayName("ディ")]		Dey,
		[EnumDisplayName("ドゥ")]		Duy,
		[EnumDisplayName("ビャ行")]		Biy,
		[EnumDisplayName("ピャ行")]		Piy,

		/// <summary>
		/// Non-kana markers. Accent and Splitter share their names with the accent and splitter
		/// marks that readings may contain.
		/// </summary>
		[EnumDisplayName("発音")]		Pronounce,
		[EnumDisplayName("文末")]		Eol,
		[EnumDisplayName("アクセント")]	Accent,
		[EnumDisplayName("区切り")]		Splitter,
		[EnumDisplayName("無声化")]		UnVoice,
		[EnumDisplayName("ポーズ")]		Pause,

		/// <summary>
		/// Prosody controls rather than sounds.
		/// </summary>
		[EnumDisplayName("速度")]		Speed,
		[EnumDisplayName("ピッチ")]		Pitch,
		[EnumDisplayName("イントネーション")] Intonation,
	}
}
