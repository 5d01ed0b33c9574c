/*
 * Attribute for classes and structs, allowed once per type and not inherited. It carries a static
 * logger name that defaults to StaticLogger and an instance logger name that defaults to _logger.
 */
using System;

namespace Cydevex.SourceGenerators.Logging;

/// <summary>
/// 指定した型にロギングのための処理を作成する。
/// </summary>
[global::System.AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class LoggingAttribute : global::System.Attribute
{
    public LoggingAttribute(string staticLoggerName = "StaticLogger", string instanceLoggerName = "_logger")
    {
        this.StaticLoggerName = staticLoggerName;
        this.InstanceLoggerName = instanceLoggerName;
    }

    public string StaticLoggerName { get; }

    public string InstanceLoggerName { get; }
}
