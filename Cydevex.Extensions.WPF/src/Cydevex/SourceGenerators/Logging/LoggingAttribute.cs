/*
 * Attribute storing two names taken unchanged from its constructor: StaticLoggerName (default
 * "StaticLogger") and InstanceLoggerName (default "_logger"). It can be applied once to a class or
 * struct and is not inherited.
 */
using System;

namespace Cydevex.SourceGenerators.Logging;

/// <summary>
/// ロガーの実装を生成するための属性情報
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class LoggingAttribute : Attribute
{
    public LoggingAttribute(string staticLoggerName = "StaticLogger", string instanceLoggerName = "_logger")
    {
        StaticLoggerName = staticLoggerName;
        InstanceLoggerName = instanceLoggerName;
    }

    public string StaticLoggerName { get; }
    public string InstanceLoggerName { get; }
}
