using System.Collections.Generic;
using Microsoft.Extensions.Primitives;

namespace Cydevex.Extensions.MorphologicalAnalysis
{
	/// <summary>
	///   <see cref="IMorphologicalAnalyser"/> の拡張メソッドを格納する静的クラスです。
	/// </summary>
	public static class MorphologicalAnalyserExtensions
	{
		/// <summary>
		///   形態素解析を行い、トークンをグループ化した結果のリストを返します。
		/// </summary>
		/// <param name="analyser">
		///   文字列を解析するために使用する形態素解析器。
		/// </param>
		/// <param name="stringSegment">
		///   解析する文字列。
		/// </param>
		/// <param name="groupingMethod">
		///   グループ化する方法を指定する <see cref="TokenGroupingMethod"/> 列挙型の値。
		/// </param>
		/// <returns>
		///   形態素解析でグループ化されたトークンのリスト。
		/// </returns>
		public static IEnumerable<IGroupedMorphologicalAnalysisToken> Tokenize(
			this IMorphologicalAnalyser analyser,
			StringSegment stringSegment,
			TokenGroupingMethod groupingMethod
		)
		{
			// The raw token sequence is passed through unchanged to
			// GroupedMorphologicalAnalysisToken.Create, so whether grouping is deferred or eager
			// depends on that method and on the analyser's enumerator.
			return GroupedMorphologicalAnalysisToken.Create(analyser.Tokenize(stringSegment), groupingMethod);
		}
	}
}
