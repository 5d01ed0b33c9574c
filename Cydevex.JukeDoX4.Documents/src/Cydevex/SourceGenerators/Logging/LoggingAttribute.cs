/*
 * Marks one class or struct, not inherited by subclasses, and records two names given to its
 * constructor: a static logger name, "StaticLogger" by default, and an instance logger name,
 * "_logger" by default.
 */
using System;

namespace Cydevex.SourceGenerators.Logging;

/// <summary>
/// ログ構文の省略実装を追加します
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
