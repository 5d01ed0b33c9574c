/*
 * Marks one class or struct, not passed on to subclasses, with two logger names: a static one
 * defaulting to "StaticLogger" and an instance one defaulting to "_logger".
 */
using System;

namespace Cydevex.SourceGenerators.Logging;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
sealed class LoggingAttribute(
    string staticLoggerName = "StaticLogger",
    string instanceLoggerName = "_logger"
)
    : Attribute
{
    public string StaticLoggerName { get; } = staticLoggerName;
    public string InstanceLoggerName { get; } = instanceLoggerName;
}
