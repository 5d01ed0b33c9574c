/*
 * An attribute, allowed once on a class or struct and not inherited, that stores the name of the
 * field holding the instance's disposables. The tag view models pass "_d", their
 * CompositeDisposable.
 */
using System;

namespace Cydevex.SourceGenerators.Disposable;

/// <summary>
/// <see cref="IDisposable"/>なインスタンスを解放する機能を設ける設定を表します。
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
#pragma warning disable CA1019 // ジェネレータ属性には、属性のプロパティへのアクセスを提供する必要はありません
internal sealed class DisposableAttribute : Attribute {
#pragma warning restore CA1019 // ジェネレータ属性には、属性のプロパティへのアクセスを提供する必要はありません
	//
	// パラメーター付き属性
	//
	#region
	/// <summary>
	/// 取得済みの<see cref="IDisposable"/>な1件以上のインスタンスを格納した変数名を参照します。
	/// </summary>
	public string FieldName { get; }
	#endregion

	//
	// パラメーターなし属性
	//
	#region

	/// <summary>
	/// インスタンスを初期化します。
	/// </summary>
	/// <param name="fieldName">取得済みの<see cref="IDisposable"/>な1件以上のインスタンスを格納した変数名を指定します。</param>
	public DisposableAttribute(string fieldName = "_d") {
		// Stored unchanged; when omitted, it defaults to "_d".
		FieldName = fieldName;
	}
	#endregion
}
