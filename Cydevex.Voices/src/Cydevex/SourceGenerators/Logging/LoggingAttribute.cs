/*
 * Marks a class or struct, at most once and not inherited by derived types, with a static and an
 * instance logger name, each stored unchanged.
 */
using System;

namespace Cydevex.SourceGenerators.Logging;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class LoggingAttribute : Attribute
{
    /// <summary>
    /// Both names have defaults, so the attribute can be applied with no arguments, giving
    /// StaticLogger and _logger.
    /// </summary>
    public LoggingAttribute(
        string staticLoggerName = "StaticLogger",
        string instanceLoggerName = "_logger"
    )
    {
        StaticLoggerName = staticLoggerName;
        InstanceLoggerName = instanceLoggerName;
    }


    //---------------------------------------------------------------------
    //
    //  Properties
    //
    //---------------------------------------------------------------------

    public string StaticLoggerName { get; }
    public string InstanceLoggerName { get; }
}
