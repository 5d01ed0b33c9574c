/*
 * Attribute allowed once on a class or struct, not inherited, that carries the member names for
 * the static and instance loggers, defaulting to StaticLogger and _logger.
 */
using System;

namespace Cydevex.SourceGenerators.Logging;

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
