namespace Cydevex.Voices.HitVoice.Synthesize;
/// <summary>
/// Selects which input form the engine reads: plain text, tagged text, phonetic symbols, or
/// dictionary entries.
/// </summary>
public enum HitVoiceSynthesizeSourceMode
{
	/// <summary>
	/// 音声合成用のテキストを使います。
	/// </summary>
	Text,
	/// <summary>
	/// 音声合成用のタグを使います。
	/// </summary>
	Tag,
	/// <summary>
	/// 音声記号を使います
	/// </summary>
	Symbol,
	/// <summary>
	/// 語句辞書に登録された情報を使います。
	/// </summary>
	Dictionary
}
