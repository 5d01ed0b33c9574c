using Cydevex.Extensions.MorphologicalAnalysis.Option;
using Cydevex.Extensions.Text.Tokens;

namespace Cydevex.Extensions.MorphologicalAnalysis
{
	/// <summary>
	///   形態素解析されたトークンを表すインターフェースです。
	/// </summary>
	public interface IMorphologicalAnalysisToken : IToken
	{
		/// <summary>
		///   対象の文字列の読みを取得します。
		/// </summary>
		string Reading { get; }

		/// <summary>
		///   当該トークンが改行文字を除く空白文字に分類されるかを取得します。
		/// </summary>
		bool IsEndOfLine { get; }

		/// <summary>
		///   当該トークンが読点文字かを取得します。
		/// </summary>
		bool IsReadBreak { get; }

		/// <summary>
		///   当該トークンが始め括弧文字かを取得します。
		/// </summary>
		bool IsBracketStart { get; }

		/// <summary>
		///   当該トークンが終わり括弧文字かを取得します。
		/// </summary>
		bool IsBracketEnd { get; }

		/// <summary>
		///   当該トークンが空白文字に分類されるかを取得します。
		/// </summary>
		bool IsWhitespace { get; }

		/// <summary>
		///   当該トークンの品詞が名詞であるかを取得します。
		/// </summary>
		bool IsNoun { get; }

		/// <summary>
		///   当該トークンの品詞が動詞であるかを取得します。
		/// </summary>
		bool IsVerb { get; }

		/// <summary>
		///   当該トークンの品詞が助動詞であるかを取得します。
		/// </summary>
		bool IsAuxiliaryVerb { get; }

		/// <summary>
		///   当該トークンの品詞が形容詞であるかを取得します。
		/// </summary>
		bool IsAdjective { get; }

		/// <summary>
		///   当該トークンの品詞が助詞であるかを取得します。
		/// </summary>
		bool IsParticle { get; }

		/// <summary>
		///   当該トークンの品詞が非自立であるかを取得します。
		/// </summary>
		bool IsDependent { get; }

		/// <summary>
		///   当該トークンの文字列の読みを指定されたオプションに従ってルビに対応する文字列に変換します。
		/// </summary>
		/// <param name="options"> 変換を行うオプション </param>
		/// <returns> 変換を行った結果の文字列を返します </returns>
		string ToYomigana(YomiganaConversionOptions options);

		/// <summary>
		///   現在のトークンを指定されたトークンをグループ化する基準を満たした場合に区切る必要があるかを取得します。
		/// </summary>
		/// <param name="next">次のトークンです。区切りを行う場合の次の要素の先頭になります。</param>
		/// <returns>
		///   区切りを行うかとその基準になった要因を返します<br/>
		///   <see cref="TokenGroupingMethod.None" /> が返った場合は区切る必要がないことを示します。
		/// </returns>
		TokenGroupingMethod IsDivided(IMorphologicalAnalysisToken next);
	}
}
