/*
 * Marks a single class or struct, not inherited by subclasses, with two member names for a static
 * and an instance logger, defaulting to "StaticLogger" and "_logger".
 */
namespace Cydevex.SourceGenerators.Logging;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class LoggingAttribute(
        string staticLoggerName = "StaticLogger",
        string instanceLoggerName = "_logger"
    ) : Attribute
{
    public string StaticLoggerName { get; } = staticLoggerName;
    public string InstanceLoggerName { get; } = instanceLoggerName;
}
