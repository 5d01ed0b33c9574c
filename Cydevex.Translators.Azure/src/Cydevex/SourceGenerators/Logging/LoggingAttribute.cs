/*
 * Attribute placed at most once, not inherited, on a class or struct, that stores two names: one
 * for a static logger member and one for an instance logger member.
 */
using System;

namespace Cydevex.SourceGenerators.Logging;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class LoggingAttribute : Attribute
{
    /// <summary>
    /// Omitted arguments become "StaticLogger" and "_logger"; both values are stored as passed,
    /// with no check for null or empty.
    /// </summary>
    public LoggingAttribute(string staticLoggerName = "StaticLogger", string instanceLoggerName = "_logger")
    {
        StaticLoggerName = staticLoggerName;
        InstanceLoggerName = instanceLoggerName;
    }

    public string StaticLoggerName { get; }

    public string InstanceLoggerName { get; }
}
