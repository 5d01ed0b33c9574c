using System;
using System.Collections.Generic;

namespace Cydevex.Extensions.MorphologicalAnalysis
{
	/// <summary>
	///   <see cref="IMorphologicalAnalysisToken"/> をグループ化したトークンを識別するインターフェイスです。
	/// </summary>
	public interface IGroupedMorphologicalAnalysisToken : IMorphologicalAnalysisToken, IEnumerable<IMorphologicalAnalysisToken>
	{
		/// <summary>
		///   含まれている <see cref="IMorphologicalAnalysisToken"/> の数を取得します。
		/// </summary>
		new int Length { get; }
		/// <summary>
		///   グループ化に使用された <see cref="IMorphologicalAnalysisToken"/> の一覧を取得します。
		/// </summary>
		ReadOnlyMemory<IMorphologicalAnalysisToken> Items { get; }
	}
}
