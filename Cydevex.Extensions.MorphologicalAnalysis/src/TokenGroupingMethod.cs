using System;

namespace Cydevex.Extensions.MorphologicalAnalysis
{
	/// <summary>
	/// Flags may be combined; IsDivided returns the cause of a split, with None meaning no split.
	/// </summary>
	[Flags]
	public enum TokenGroupingMethod
	{
		/// <summary>
		///   グループ化を行いません。
		/// </summary>
		None = 0,
		/// <summary>
		///   改行文字を除く空白文字を含むまでグループ化を行います。
		/// </summary>
		EndOfLine = 1,
		/// <summary>
		///   読点文字を含むまでグループ化を行います。
		/// </summary>
		ReadBreak = 1 << 1,
		/// <summary>
		///   始め括弧文字を含むまでグループ化を行います。
		/// </summary>
		BracketStart = 1 << 2,
		/// <summary>
		///   終わり括弧文字を含むまでグループ化を行います。
		/// </summary>
		BracketEnd = 1 << 3,
		/// <summary>
		///   助詞を含むまでグループ化を行います。
		/// </summary>
		Particle = 1 << 4,
		/// <summary>
		///   複数の名詞を含むまでグループ化を行います。
		/// </summary>
		Noun = 1 << 5,
		/// <summary>
		///   付属語（助動詞・非自立語・接尾語）の後に自立語が続くまでグループ化を行います。
		/// </summary>
		Nonindependent = 1 << 6,
		/// <summary>
		///   自立語（動詞・形容詞・副詞・連体詞・接続詞・感動詞）の後に自立語が続くまでグループ化を行います。
		/// </summary>
		Combining = 1 << 7,
		/// <summary>
		///   文節の区切り（助詞と名詞の後）でグループ化を行います。
		/// </summary>
		Bunsetu = Particle | Noun,
		/// <summary>
		///   文末（句点・感嘆符・疑問符）でグループ化を行います。
		/// </summary>
		Shuushi = EndOfLine,
		/// <summary>
		///   改行文字を除く空白文字と読点文字でグループ化を行います。
		/// </summary>
		Default = EndOfLine | ReadBreak
	}
}
