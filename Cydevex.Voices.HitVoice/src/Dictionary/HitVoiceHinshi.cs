/*
 * Parts of speech a dictionary entry can take, each shown under its Japanese name. The ending and
 * splitter rules in HitVoiceDictionaryValidationResult name 形容詞, 動詞 and フレーズ.
 */
using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.Voices.HitVoice.Dictionary;

public enum HitVoiceHinshi
{
	[EnumDisplayName("普通名詞")] 		普通名詞,
	[EnumDisplayName("固有名詞")]		固有名詞,
	[EnumDisplayName("形容詞")]		形容詞,
	[EnumDisplayName("形容動詞")]		形容動詞,
	[EnumDisplayName("副詞")]			副詞,
	[EnumDisplayName("連体詞")]		連体詞,
	[EnumDisplayName("接続詞")]		接続詞,
	[EnumDisplayName("感動詞")]		感動詞,
	[EnumDisplayName("動詞")]			動詞,
	[EnumDisplayName("フレーズ")]		フレーズ,
}
