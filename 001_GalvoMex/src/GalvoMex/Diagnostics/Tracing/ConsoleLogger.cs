/*
 * Writes log entries to the console as one tab-separated line each, holding timestamp, severity,
 * category and message, and passes Debug to the base Tracer.
 */
using System;

namespace GalvoMex.Diagnostics.Tracing {
    internal class ConsoleLogger : Tracer {
        public ConsoleLogger()
            : base(LogSeverity.Debug) {
        }
        protected override string FormatMessage(LogEntry entry, string separator) {
            string retVal = string.Format("{0}\t{1}\t{2}\t{3}", entry.Timestamp, entry.Severity, entry.Category, entry.Message);
            return retVal;
        }
        protected override void PerformLog(string formattedLogMessage) {
            Console.WriteLine(formattedLogMessage);
        }
    }
}
