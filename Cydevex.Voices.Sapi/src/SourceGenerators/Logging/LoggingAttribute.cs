/*
 * Marker attribute for one class or struct, not inherited, that only records the names of a static
 * logger member and an instance logger member.
 */
using System;
using System.CodeDom.Compiler;

namespace Cydevex.SourceGenerators.Logging
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
    internal sealed class LoggingAttribute : Attribute
    {
        /// <summary>
        /// The defaults match the StaticLogger and _logger fields declared in SapiVoiceTestPlay.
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
