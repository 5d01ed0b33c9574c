using System;

namespace Cydevex.SourceGenerators.Logging;

#nullable enable

/// <summary>
/// ロギング実装を生成する、ジェネレーターの為の属性を表します。
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class LoggingAttribute(string staticLoggerName = "StaticLogger", string instanceLoggerName = "_logger") : Attribute
{
	/// <summary>
	/// 静的ログオブジェクト名。
	/// </summary>
	public string StaticLoggerName { get; } = staticLoggerName;

	/// <summary>
	/// インスタンスログオブジェクト名。
	/// </summary>
	public string InstanceLoggerName { get; } = instanceLoggerName;
}
