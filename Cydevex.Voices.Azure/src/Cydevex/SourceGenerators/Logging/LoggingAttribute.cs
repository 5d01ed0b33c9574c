/*
 * Attribute, placed at most once and not inherited, that records two logger member names,
 * defaulting to "StaticLogger" for the static logger and "_logger" for the instance logger.
 */
using System;

namespace Cydevex.SourceGenerators.Logging;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class LoggingAttribute : System.Attribute
{
    public LoggingAttribute(
        string staticLoggerName = "StaticLogger",
        string instanceLoggerName = "_logger")
    {
        StaticLoggerName = staticLoggerName;
        InstanceLoggerName = instanceLoggerName;
    }

    public string StaticLoggerName { get; }

    public string InstanceLoggerName { get; }
}
