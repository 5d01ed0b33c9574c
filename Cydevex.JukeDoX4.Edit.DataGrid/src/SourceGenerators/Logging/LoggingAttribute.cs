/*
 * Marker attribute for a code generator, allowed once on a class or struct and not inherited by
 * derived types, that carries two member names: one for a static logger and one for an instance
 * logger.
 */
using System.Diagnostics.CodeAnalysis;

namespace Cydevex.SourceGenerators.Logging
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
    [SuppressMessage(
        "Microsoft.Design",
        "CA1019:DefineAccessorsForAttributeArguments",
        Justification = "Code generator doesn't need accessors.")]
    internal sealed class LoggingAttribute : Attribute
    {
        /// <summary>
        /// The defaults are "StaticLogger" and "_logger", and both values are stored as given
        /// without any checks.
        /// </summary>
        public LoggingAttribute(string staticLoggerName = "StaticLogger", string instanceLoggerName = "_logger")
        {
            StaticLoggerName = staticLoggerName;
            InstanceLoggerName = instanceLoggerName;
        }

        public string StaticLoggerName { get; }
        public string InstanceLoggerName { get; }
    }
}
