/*
 * Marks a class or struct for a logging source generator, naming its static and instance logger
 * members, which default to StaticLogger and _logger.
 */
using System;

namespace Cydevex.SourceGenerators.Logging;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class LoggingAttribute(
    string staticLoggerName = "StaticLogger",
    string instanceLoggerName = "_logger") : Attribute
{
    public string StaticLoggerName { get; } = staticLoggerName;

    public string InstanceLoggerName { get; } = instanceLoggerName;
}
