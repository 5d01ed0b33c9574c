/*
 * Serilog helpers that attach either the caller's location or the current call stack to a logger
 * as context properties, and return a new logger so that later events carry them.
 */
using Serilog;
using System.Diagnostics;

namespace Cydevex.JukeDoX
{
    internal static class LoggerExtensions
    {
        public static ILogger Here(this ILogger logger,
                                   [System.Runtime.CompilerServices.CallerMemberName] string memberName = "",
                                   [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
                                   [System.Runtime.CompilerServices.CallerLineNumber] int sourceLineNumber = 0) =>

            logger.ForContext("MemberName", memberName)
                  .ForContext("FilePath", sourceFilePath)
                  .ForContext("LineNumber", sourceLineNumber);

        public static ILogger WithStack(this ILogger logger)
        {
            // Skipping one frame leaves WithStack itself out of the trace, and true asks for file
            // names and line numbers where symbol information exists.
            var st = new StackTrace(1, true);
            return logger.ForContext("StackTrace", st.GetFrames());
        }
    }
}
