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
		///   改行文字を除く空白文字と読点文字でグループ化を行います。
		/// </summary>
		Default = EndOfLine | ReadBreak
	}
}
