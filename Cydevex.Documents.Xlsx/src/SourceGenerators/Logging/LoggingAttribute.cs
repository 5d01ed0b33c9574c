/*
 * Single-use, non-inherited class or struct attribute holding a static and an instance logger
 * name, defaulting to "StaticLogger" and "_logger".
 */
namespace Cydevex.SourceGenerators.Logging;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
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
