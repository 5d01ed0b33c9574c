/*
 * Declares an attribute allowed once on a class or struct and not inherited, carrying two member
 * names: a static one defaulting to "StaticLogger" and an instance one defaulting to "_logger".
 */
namespace Cydevex.SourceGenerators.Logging
{
    [global::System.AttributeUsage(global::System.AttributeTargets.Class | global::System.AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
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
}
