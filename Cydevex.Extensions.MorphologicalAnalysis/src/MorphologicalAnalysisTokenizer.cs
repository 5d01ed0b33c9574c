/*
 * Holds a single process-wide analyser in static state. Initialize stores it and sets the flag.
 * Both Tokenize overloads throw InvalidOperationException until Initialize has run, then delegate
 * to the stored analyser. The grouping overload goes through the
 * MorphologicalAnalyserExtensions.Tokenize extension, which groups the raw tokens.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Primitives;

namespace Cydevex.Extensions.MorphologicalAnalysis
{
	public static class MorphologicalAnalysisTokenizer
	{
		/// <summary>
		/// Backing field for Initialized; only Initialize sets it to true.
		/// </summary>
		private static bool __initialized;

		/// <summary>
		///   初期化を完了したかどうかを取得します。
		/// </summary>
		[MemberNotNullWhen(true, nameof(_morphologicalAnalyser))]
		public static bool Initialized { [MemberNotNullWhen(true, nameof(_morphologicalAnalyser))] get => __initialized; [MemberNotNullWhen(true, nameof(_morphologicalAnalyser))] private set => __initialized = value; }
		/// <summary>
		/// The MemberNotNullWhen attributes let the compiler treat this as non-null after a
		/// successful Initialized check.
		/// </summary>
		private static IMorphologicalAnalyser? _morphologicalAnalyser;

		/// <summary>
		///   MorphologicalAnalysisTokenizer をアプリケーション初期化時に設定して初期化します。
		/// </summary>
		/// <param name="morphologicalAnalyser">
		///   初期化に使用する形態素解析機オブジェクト。
		/// </param>
		public static void Initialize(IMorphologicalAnalyser morphologicalAnalyser)
		{
			// The analyser is stored before the flag is raised, so a passing check never sees the
			// old unset field.
			_morphologicalAnalyser = morphologicalAnalyser;
			Initialized = true;
		}

		/// <summary>
		///   テキストを形態素解析してトークン列へと変換します。
		/// </summary>
		/// <param name="stringSegment">解析するテキスト。</param>
		/// <returns>入力した文章を <see cref="IMorphologicalAnalysisToken"/> に区切った結果。</returns>
		/// <exception cref="InvalidOperationException">
		///   初期化が済んでいない状態でこのメソッドを呼び出した場合。
		/// </exception>
		public static IEnumerable<IMorphologicalAnalysisToken> Tokenize(StringSegment stringSegment)
		{
			if (!Initialized) throw new InvalidOperationException();
			// A later Initialize call swaps the analyser used here.
			return _morphologicalAnalyser.Tokenize(stringSegment);
		}

		/// <summary>
		///   テキストを形態素解析してトークン列へと変換し、指定された方法でグループ化します。
		/// </summary>
		/// <param name="stringSegment">解析するテキスト。</param>
		/// <param name="groupingMethod">使用するグループ化の方法。</param>
		/// <returns>入力した文章を <see cref="IMorphologicalAnalysisToken"/> に区切った後グループ化した結果。</returns>
		/// <exception cref="InvalidOperationException">
		///   初期化が済んでいない状態でこのメソッドを呼び出した場合。
		/// </exception>
		public static IEnumerable<IGroupedMorphologicalAnalysisToken> Tokenize(StringSegment stringSegment, TokenGroupingMethod groupingMethod)
		{
			if (!Initialized) throw new InvalidOperationException();
			// Resolves to the extension method, because the interface only declares the
			// single-argument Tokenize.
			return _morphologicalAnalyser.Tokenize(stringSegment, groupingMethod);
		}
	}
}
