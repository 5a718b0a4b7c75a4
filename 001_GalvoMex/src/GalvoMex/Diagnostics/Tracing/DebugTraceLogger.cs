/*
 * Tracer fixed at the Debug severity that sends each formatted message to the Trace listeners.
 */
using System.Diagnostics;

namespace GalvoMex.Diagnostics.Tracing
{
    internal class DebugTraceLogger : Tracer
    {
        public DebugTraceLogger() : base(LogSeverity.Debug) { }

        protected override void PerformLog(string formattedLogMessage)
        {
            Trace.WriteLine(formattedLogMessage);
        }
    }
}
