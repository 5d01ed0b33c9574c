/*
 * Declares the analyser contract that splits a string segment into morphological analysis tokens.
 */
using System.Collections.Generic;
using Microsoft.Extensions.Primitives;

namespace Cydevex.Extensions.MorphologicalAnalysis
{
	/// <summary>
	///   形態素解析器を提供するインターフェイスです。
	/// </summary>
	public interface IMorphologicalAnalyser
	{
		IEnumerable<IMorphologicalAnalysisToken> Tokenize(in StringSegment stringSegment);
	}
}
