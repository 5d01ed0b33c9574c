/*
 * Holds a single process-wide IYomiganaConverter. Initialize stores it and raises the flag.
 * ToReading throws InvalidOperationException until that has happened, and after that passes the
 * text and options straight to the stored converter.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Cydevex.Extensions.MorphologicalAnalysis.Option;
using Microsoft.Extensions.Primitives;

namespace Cydevex.Extensions.MorphologicalAnalysis
{
	/// <summary>
	///   テキストに対して形態素解析＆ふりがな化を行います。
	/// </summary>
	public static class YomiganaConverter
	{
		/// <summary>
		/// This is nullable, but the MemberNotNullWhen attributes on Initialized let the compiler
		/// treat it as set once the flag is true.
		/// </summary>
		private static IYomiganaConverter? _yomiganaConverter;
		private static bool __initialized;

		/// <summary>
		///   初期化を完了したかどうかを取得します。
		/// </summary>
		[MemberNotNullWhen(true, nameof(_yomiganaConverter))]
		public static bool Initialized { [MemberNotNullWhen(true, nameof(_yomiganaConverter))] get => __initialized; [MemberNotNullWhen(true, nameof(_yomiganaConverter))] private set => __initialized = value; }

		/// <summary>
		///   <see cref="YomiganaConverter"/> をアプリケーション初期化時に設定して初期化します。<br/>
		///   通常は実行環境に合った <see cref="IYomiganaConverter"/> の具象クラスが用意されているためそれを渡してください。
		/// </summary>
		/// <param name="yomiganaConverter">初期化に使用するよみがな変換器オブジェクト。</param>
		public static void Initialize(IYomiganaConverter yomiganaConverter)
		{
			// The converter is assigned before the flag, so ToReading never passes its check while
			// this is still unset.
			_yomiganaConverter = yomiganaConverter;
			Initialized = true;
		}

		/// <summary>
		///   入力した文章をふりがなの文字列に変換します。
		/// </summary>
		/// <param name="text">ふりがなを生成する文章。</param>
		/// <param name="options">ふりがな化するやり方と対象にする範囲。</param>
		/// <returns>入力した文章から生成したふりがなの文字列。</returns>
		/// <exception cref="InvalidOperationException">
		///   初期化が済んでいない状態でこのメソッドを呼び出した場合。
		/// </exception>
		public static string ToReading(StringSegment text, YomiganaConversionOptions options)
		{
			if (!Initialized) throw new InvalidOperationException();
			// A repeated Initialize call replaces the converter that later calls reach here.
			return _yomiganaConverter.ToReading(text, options);
		}
	}
}
