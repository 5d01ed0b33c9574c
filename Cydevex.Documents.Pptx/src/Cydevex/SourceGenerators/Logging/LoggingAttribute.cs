/*
 * Single-use, non-inherited marker for a class or struct, holding two logger member names with
 * defaults.
 */
using System;

namespace Cydevex.SourceGenerators.Logging;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class LoggingAttribute(string staticLoggerName = "StaticLogger", string instanceLoggerName = "_logger") : Attribute
{
    /// <summary>
    /// The default matches the private static StaticLogger field that each [Logging] class here
    /// declares.
    /// </summary>
    public string StaticLoggerName => staticLoggerName;
    public string InstanceLoggerName => instanceLoggerName;
}
