/*
 * Tags one class or struct, not inherited, with a static and an instance logger name.
 */
namespace Cydevex.SourceGenerators.Logging;
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class LoggingAttribute : Attribute
{
    /// <summary>
    /// Both names are optional, so a bare [Logging] stores "StaticLogger" and "_logger".
    /// </summary>
    public LoggingAttribute(string staticLoggerName = "StaticLogger", string instanceLoggerName = "_logger")
    {
        StaticLoggerName = staticLoggerName;
        InstanceLoggerName = instanceLoggerName;
    }
    public string StaticLoggerName { get; }
    public string InstanceLoggerName { get; }
}
