/*
 * Marks a class or struct with names for its static and instance logger members, defaulting to
 * StaticLogger and _logger.
 */
namespace Cydevex.SourceGenerators.Logging;

/// <summary>
/// At most one per type, and derived types do not inherit it.
/// </summary>
[global::System.AttributeUsage(global::System.AttributeTargets.Class | global::System.AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class LoggingAttribute : global::System.Attribute
{
    public LoggingAttribute(string staticLoggerName = "StaticLogger", string instanceLoggerName = "_logger")
    {
        StaticLoggerName = staticLoggerName;
        InstanceLoggerName = instanceLoggerName;
    }
    
    public string StaticLoggerName { get; }
    public string InstanceLoggerName { get; }
}
