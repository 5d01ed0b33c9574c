/*
 * Lists the ways a user dictionary entry can fail validation. Each value carries a Japanese
 * message through EnumDescription. Word checks come first, then reading checks. Values are
 * numbered implicitly from zero in declaration order, so inserting a member shifts the number of
 * every member after it.
 */
#nullable enable

using Cydevex.Extensions.EnumeratedType;
using Cydevex;

namespace Cydevex.Voices.HitVoice.Dictionary;

public enum HitVoiceDictionaryValidationResult
{
	[EnumDescription($"単語を空にはできません。")]													WordIsEmpty,
	[EnumDescription($"単語が15文字を超えることはできません。")]									WordLength,
	[EnumDescription($"単語に半角文字を含むことはできません。")]									WordHankaku,
	/// <summary>
	/// Adjective rule for the word: it must end in い or しい. ReadingKeiyoushi is the matching rule
	/// for the reading, which must end in イ or シイ.
	/// </summary>
	[EnumDescription("品詞が形容詞に設定されている場合、単語は\"い\"、\"しい\"で終わる必要があります。")]	WordKeiyoushi,
	[EnumDescription($"品詞が動詞に設定されている場合、単語は\"く\"、\"ぐ\"、\"す\"、\"つ\"、\"ぬ\"、\"ぶ\"、\"む\"、\"る\"、\"う\"で終わる必要があります。")]	WordDoushi,
	[EnumDescription($"読みを空にはできません。")]													ReadingIsEmpty,
	/// <summary>
	/// The reading may hold only full-width katakana plus the accent mark ’ and the splitters ／ and
	/// ｜. The values that follow narrow down where those marks may sit.
	/// </summary>
	[EnumDescription($"読みに全角カタカナ、\"’\"、\"／\"、\"｜\"以外の文字を含むことはできません。")]					ReadingCharacter,
	[EnumDescription($"読みのアクセント記号\"’\"は半角カタカナから続いている必要があります。")]					ReadingAccentPosition,
	[EnumDescription($"読みの区切り記号\"／\"、\"｜\"は先頭にすることができません。")]							ReadingSplitterPosition,
	[EnumDescription($"読みのアクセントは、区切りの間に二つ以上設定できません。")]								ReadingAccent,
	/// <summary>
	/// Splitters and the フレーズ part of speech are tied both ways. This value rejects splitters
	/// outside a phrase, and ReadingPhraseNoSplitter rejects a phrase without one.
	/// </summary>
	[EnumDescription($"読みに区切りを含める場合、品詞はフレーズに設定されている必要があります。")]				ReadingPhraseSplitter,
	[EnumDescription($"単語が16文字を超えることはできません。")]										ReadingLength,
	[EnumDescription($"区切りを含む場合、読みが15文字を超えることはできません。")]									ReadingPhraseLength,
	[EnumDescription("品詞が形容詞に設定されている場合、読みは\"イ\"、\"シイ\"で終わる必要があります。")]	ReadingKeiyoushi,
	[EnumDescription($"品詞が動詞に設定されている場合、読みは\"ク\"、\"グ\"、\"ス\"、\"ツ\"、\"ヌ\"、\"ブ\"、\"ム\"、\"ル\"、\"ウ\"で終わる必要があります。")]	ReadingDoushi,
	[EnumDescription($"品詞がフレーズに設定されている場合、読みに区切り文字\"／\"、\"｜\"を含む必要があります。")]	ReadingPhraseNoSplitter,
}
