/*
 * An attribute, allowed once on a class or struct and not inherited, that records two member
 * names: one for the static logger and one for the instance logger. When the constructor arguments
 * are omitted, they default to "StaticLogger" and "_logger". It holds only these names.
 */
using System;

namespace Cydevex.SourceGenerators.Logging;

/// <summary>
/// クラスのロギング機能を設定する値を表します。
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
#pragma warning disable CA1019 // ジェネレータ属性には、属性のプロパティへのアクセスを提供する必要はありません
internal sealed class LoggingAttribute : Attribute {
#pragma warning restore CA1019 // ジェネレータ属性には、属性のプロパティへのアクセスを提供する必要はありません
	//
	// パラメーター付き属性
	//

	/// <summary>
	/// クラスの静的メンバーのロガーを参照するメンバー名を参照します。
	/// </summary>
	public string StaticLoggerName { get; }

	/// <summary>
	/// クラスのインスタンスメンバーのロガーを参照するメンバー名を参照します。
	/// </summary>
	public string InstanceLoggerName { get; }
	//
	// パラメーターなし属性
	//

	/// <summary>
	/// インスタンスを初期化します。
	/// </summary>
	/// <param name="staticLoggerName">クラスの静的メンバーのロガーを参照するメンバー名を指定します。</param>
	/// <param name="instanceLoggerName">クラスのインスタンスメンバーのロガーを参照するメンバー名を指定します。</param>
	public LoggingAttribute(
		string staticLoggerName = "StaticLogger",
		string instanceLoggerName = "_logger") {
		StaticLoggerName = staticLoggerName;
		InstanceLoggerName = instanceLoggerName;
	}
}
