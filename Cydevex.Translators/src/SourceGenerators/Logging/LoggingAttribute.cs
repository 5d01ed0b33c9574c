/*
 * Marks a class or struct, at most once and without inheritance, with two logger names: a static
 * one defaulting to StaticLogger and an instance one defaulting to _logger.
 */
namespace Cydevex.SourceGenerators.Logging;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class LoggingAttribute : Attribute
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
