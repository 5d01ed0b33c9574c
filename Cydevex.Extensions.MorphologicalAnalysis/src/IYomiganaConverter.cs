using Cydevex.Extensions.MorphologicalAnalysis.Option;
using Microsoft.Extensions.Primitives;

namespace Cydevex.Extensions.MorphologicalAnalysis
{
	/// <summary>
	///   テキストに対して形態素解析＆ふりがな化を行います。
	/// </summary>
	public interface IYomiganaConverter
	{
		/// <summary>
		///   入力した文章をふりがなの文字列に変換します。
		/// </summary>
		/// <param name="text">ふりがなを生成する文章。</param>
		/// <param name="options">ふりがな化するやり方と対象にする範囲。</param>
		/// <returns>入力した文章から生成したふりがなの文字列。</returns>
		string ToReading(in StringSegment text, YomiganaConversionOptions options);
	}
}
