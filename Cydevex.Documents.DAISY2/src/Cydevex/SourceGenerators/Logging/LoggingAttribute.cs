/*
 * Marks a class or struct, at most once and not inherited, with a static logger name and an
 * instance logger name, each with a default.
 */
using System;

namespace Cydevex.SourceGenerators.Logging;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class LoggingAttribute(string staticLoggerName = "StaticLogger", string instanceLoggerName = "_logger") : Attribute
{
    public string StaticLoggerName { get; } = staticLoggerName;

    public string InstanceLoggerName { get; } = instanceLoggerName;
}
