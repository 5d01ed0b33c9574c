/*
 * Represents one analysed token: a text segment, its reading, a part-of-speech string and a stop
 * flag. The classification properties test the start of the part-of-speech string; IsEndOfLine
 * also matches literal half- and full-width "!" and "?" segments. ToYomigana uses the options to
 * decide whether and how to annotate the segment with its reading. IsDivided looks at this token
 * and the one after it, runs the split rules in a fixed order and returns the result of the first
 * rule that matches.
 */
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.MorphologicalAnalysis.Option;
using Cydevex.Extensions.Text;
using Cydevex.Extensions.Text.Kanjis;

namespace Cydevex.Extensions.MorphologicalAnalysis;

/// <summary>
/// Kuromojiトークン
/// </summary>
public sealed record KuromojiToken(StringSegment StringSegment, string Reading, string PartOfSpeech, bool IsStop) : IMorphologicalAnalysisToken
{
	#region 文字列

	/// <summary>
	/// 長さ
	/// </summary>
	public int Length { get; set; } = 0;

	#endregion

	#region 品詞

	/// <summary>
	/// 行末か
	/// </summary>
	public bool IsEndOfLine =>
		PartOfSpeech.StartsWith("記号-句点") ||
		StringSegment.Equals("!") ||
		StringSegment.Equals("！") ||
		StringSegment.Equals("?") ||
		StringSegment.Equals("？");

	/// <summary>
	/// 読点か
	/// </summary>
	public bool IsReadBreak => PartOfSpeech.StartsWith("記号-読点");

	/// <summary>
	/// 括弧開か
	/// </summary>
	public bool IsBracketStart => PartOfSpeech.StartsWith("記号-括弧開");

	/// <summary>
	/// 括弧閉か
	/// </summary>
	public bool IsBracketEnd => PartOfSpeech.StartsWith("記号-括弧閉");

	/// <summary>
	/// 空白か
	/// </summary>
	public bool IsWhitespace => PartOfSpeech.StartsWith("記号-空白");

	/// <summary>
	/// 名詞か
	/// </summary>
	public bool IsNoun => PartOfSpeech.StartsWith("名詞");

	/// <summary>
	/// 動詞か
	/// </summary>
	public bool IsVerb => PartOfSpeech.StartsWith("動詞");

	/// <summary>
	/// 助動詞か
	/// </summary>
	public bool IsAuxiliaryVerb => PartOfSpeech.StartsWith("助動詞");

	/// <summary>
	/// 形容詞か
	/// </summary>
	public bool IsAdjective => PartOfSpeech.StartsWith("形容詞");

	/// <summary>
	/// 助詞か
	/// </summary>
	public bool IsParticle => PartOfSpeech.StartsWith("助詞");

	/// <summary>
	/// 非自立か
	/// </summary>
	public bool IsDependent => PartOfSpeech.Contains("非自立");

	#endregion

	#region 読み

	/// <summary>
	/// ふりがなにして取得
	/// </summary>
	/// <param name="options"></param>
	public string ToYomigana(YomiganaConversionOptions options)
	{
		// A token without a reading is returned as its plain text, or as an empty string when the
		// segment value is null.
		if(Reading.IsNullOrWhiteSpace())
		{
			return StringSegment.Value ?? "";
		}

		// 文字列が空の場合
		string? text = StringSegment.Value;
		// Text that is blank or whitespace only is returned unchanged.
		if(text.IsNullOrWhiteSpace())
		{
			return text ?? "";
		}

		// 変換対象に含まれていない場合
		if(!Kanji.ContainsUnreadableKanji(StringSegment, options.ReaderKanjiLevel))
		{
			// Text is left as is unless Kanji.ContainsUnreadableKanji finds kanji that count as
			// unreadable at options.ReaderKanjiLevel.
			return text;
		}

		// 平仮名とカタカナに変換
		string hiragana = Reading.ToHiragana();
		// Both kana forms are computed because the comparison below and every mode branch need
		// them.
		string katanaka = Reading.ToKatakana();

		// 変換する必要がない場合
		if(text == hiragana ||
		   text == katanaka)
		{
			// Text already written as its own reading is returned unannotated only when Target is
			// All; for other targets it falls through and is formatted like any other text.
			if(options.Target == YomiganaTarget.All)
			{
				return text;
			}
		}

		// In the default mode, text written in katakana keeps the katakana reading and everything
		// else gets hiragana.
		string yomi = options.Mode switch
		{
			YomiganaMode.Hiragana => hiragana,
			YomiganaMode.Katakana => katanaka,
			_ => text == katanaka ? katanaka : hiragana,
		};

		// options.Format builds the output from the original text and the chosen reading.
		return options.Format(text, yomi);
	}

	#endregion

	#region フィルター処理

	/// <summary>
	/// 区切り方を特定
	/// </summary>
	/// <param name="next"></param>
	public TokenGroupingMethod IsDivided(IMorphologicalAnalysisToken next)
	{
		// 行末
		TokenGroupingMethod result = EndOfLine(next);
		// The rules run in the order end of line, comma, closing bracket, opening bracket,
		// particle, noun, and the first one that does not return None wins.
		if(result != TokenGroupingMethod.None)
		{
			return result;
		}

		// 読点
		result = ReadBreak(next);
		if(result != TokenGroupingMethod.None)
		{
			return result;
		}

		// 括弧閉
		result = BracketEnd(next);
		if(result != TokenGroupingMethod.None)
		{
			return result;
		}

		// 括弧開
		result = BracketStart(next);
		if(result != TokenGroupingMethod.None)
		{
			return result;
		}

		// 助詞
		result = Particle(next);
		if(result != TokenGroupingMethod.None)
		{
			return result;
		}

		// 名詞
		result = Noun(next);
		if(result != TokenGroupingMethod.None)
		{
			return result;
		}

		return TokenGroupingMethod.None;
	}

	#endregion

	#region フィルター処理 -> 行末

	/// <summary>
	/// 行末
	/// </summary>
	/// <param name="next"></param>
	TokenGroupingMethod EndOfLine(IMorphologicalAnalysisToken? next)
	{
		if(IsEndOfLine)
		{
			if(next is not null)
			{
				// A run of end marks such as "！？" stays together, so the break comes after the
				// last mark in the run.
				if(next.IsEndOfLine)
				{
					return TokenGroupingMethod.None;
				}
			}
			// A null next token counts as the end, so a final end mark still gives EndOfLine.
			return TokenGroupingMethod.EndOfLine;
		}
		return TokenGroupingMethod.None;
	}

	#endregion

	#region フィルター処理 -> 読点

	/// <summary>
	/// 読点
	/// </summary>
	/// <param name="next"></param>
	TokenGroupingMethod ReadBreak(IMorphologicalAnalysisToken? next)
	{
		if(IsReadBreak)
		{
			if(next is not null)
			{
				// 連続している場合
				if(next.IsReadBreak)
				{
					return TokenGroupingMethod.None;
				}
				// 行末
				if(next.IsEndOfLine)
				{
					// A comma followed by another comma or by an end mark is not split here, so
					// the following token's own rule makes the split.
					return TokenGroupingMethod.None;
				}
			}
			return TokenGroupingMethod.ReadBreak;
		}
		return TokenGroupingMethod.None;
	}

	#endregion

	#region フィルター処理 -> 括弧閉

	/// <summary>
	/// 括弧閉
	/// </summary>
	/// <param name="next"></param>
	TokenGroupingMethod BracketEnd(IMorphologicalAnalysisToken? next)
	{
		if(IsBracketEnd)
		{
			if(next is not null)
			{
				// 連続している場合
				if(next.IsBracketEnd)
				{
					return TokenGroupingMethod.None;
				}
				// 読み区切り
				if(next.IsReadBreak)
				{
					return TokenGroupingMethod.None;
				}
				// 行末
				if(next.IsEndOfLine)
				{
					// A closing bracket followed by another closing bracket, a comma or an end
					// mark waits, so that the trailing punctuation stays attached.
					return TokenGroupingMethod.None;
				}
			}
			return TokenGroupingMethod.BracketEnd;
		}
		return TokenGroupingMethod.None;
	}

	#endregion

	#region フィルター処理 -> 括弧開

	/// <summary>
	/// 括弧開
	/// </summary>
	/// <param name="next"></param>
	TokenGroupingMethod BracketStart(IMorphologicalAnalysisToken? next)
	{
		// 括弧開始
		if(!IsBracketStart)
		{
			// The split is placed on the token before an opening bracket. When this token is
			// itself an opening bracket, runs such as "「『" stay together. A null next gives false.
			if(next?.IsBracketStart ?? false)
			{
				return TokenGroupingMethod.BracketStart;
			}
		}
		return TokenGroupingMethod.None;
	}

	#endregion

	#region フィルター処理 -> 助詞

	/// <summary>
	/// 助詞
	/// </summary>
	/// <param name="next"></param>
	TokenGroupingMethod Particle(IMorphologicalAnalysisToken? next)
	{
		if(PartOfSpeech.StartsWith("助詞"))
		{
			if(next is not null)
			{
				// 助詞連続
				if(next.IsParticle)
				{
					// A particle followed by another particle, or by a dependent token, stays
					// joined to it.
					return TokenGroupingMethod.None;
				}
				// 非自立の場合
				if(next.IsDependent)
				{
					return TokenGroupingMethod.None;
				}
			}

			return TokenGroupingMethod.Particle;
		}
		return TokenGroupingMethod.None;
	}

	#endregion

	#region フィルター処理 -> 名詞

	/// <summary>
	/// 名詞
	/// </summary>
	/// <param name="next"></param>
	TokenGroupingMethod Noun(IMorphologicalAnalysisToken? next)
	{
		// 次要素取得失敗なら何もしない
		if(next is null)
		{
			// Unlike the other rules, a missing next token gives None, so a noun at the very end
			// produces no Noun split.
			return TokenGroupingMethod.None;
		}

		// 名詞かつ依存なら
		if(IsNoun &&
		   IsDependent)
		{
			// 次が名詞かつ依存でない場合
			if(!(next.IsNoun &&
				 next.IsDependent))
			{
				// A dependent noun is never split with Noun: it either returns here or reaches the
				// next-is-noun check below.
				return TokenGroupingMethod.None;
			}
		}

		if(IsNoun)
		{
			if(next.IsWhitespace)
			{
				return TokenGroupingMethod.None;
			}

			if(next.IsVerb)
			{
				return TokenGroupingMethod.None;
			}

			if(next.IsParticle)
			{
				return TokenGroupingMethod.None;
			}

			if(next.IsAuxiliaryVerb)
			{
				return TokenGroupingMethod.None;
			}

			if(next.IsNoun)
			{
				return TokenGroupingMethod.None;
			}
			// A Noun split happens only when the next token is not whitespace, a verb, a particle,
			// an auxiliary verb or a noun.
			return TokenGroupingMethod.Noun;
		}
		return TokenGroupingMethod.None;
	}

	#endregion
};
