/*
 * Tracer that sends each formatted message to System.Diagnostics.Trace, passing LogSeverity.Debug
 * as its threshold to the base constructor.
 */
using System.Diagnostics;

namespace GalvoMex.Diagnostics.Tracing
{
    internal class DebugTraceLogger : Tracer
    {
        protected override void PerformLog(string formattedLogMessage)
        {
            System.Diagnostics.Trace.WriteLine(formattedLogMessage);
        }

        public DebugTraceLogger() : base(LogSeverity.Debug)
        {
        }
    }
}
