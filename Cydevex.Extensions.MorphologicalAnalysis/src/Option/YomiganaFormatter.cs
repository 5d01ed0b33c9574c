/*
 * Maps a YomiganaFormat to a function of the original text and its reading. Aozora yields
 * original《reading》, for example 漢字《かんじ》, and any other value yields the reading alone.
 */
using Cydevex.Extensions.EnumeratedType;
using System;

namespace Cydevex.Extensions.MorphologicalAnalysis.Option
{
	/// <summary>
	///   <see cref="YomiganaFormat"/> の拡張メソッドを格納する静的クラスです。
	/// </summary>
	public static class YomiganaFormatter
	{
		private static string ReadingFormatImpl(string orig, string yomi)
		{
			return yomi;
		}
		private static string AozoraFormatImpl(string orig, string yomi)
		{
			return orig + "《" + yomi + "》";
		}
		/// <summary>
		///   <see cref="YomiganaFormat"/> から対応する振り仮名のフォーマットのメソッドを提供します。
		/// </summary>
		/// <param name="format">対応する振り仮名のフォーマット。</param>
		/// <returns>振り仮名でマッピングを行うメソッド。</returns>
		public static Func<string, string, string> ToFunc(this YomiganaFormat format)
			=> format == YomiganaFormat.Aozora ? AozoraFormat : ReadingFormat;

		/// <summary>
		/// The delegates are cached, so ToFunc hands back the same instances instead of allocating
		/// on each call.
		/// </summary>
		public static Func<string, string, string> ReadingFormat { get; } = ReadingFormatImpl;
		public static Func<string, string, string> AozoraFormat { get; } = AozoraFormatImpl;
	}
}
