/*
 * Records each exception message as an Error entry under the given source, passing the write
 * through a static helper to EventLogOperations.Write.
 */
using System.Diagnostics;

namespace GalvoMex.ExceptionHandling
{
    public class EventLogExceptionSink : ExceptionSink
    {
        public override void LogException(string message, string source)
        {
            WriteToEventLog(message, source, EventLogEntryType.Error);
        }

        static void WriteToEventLog(string message, string source, EventLogEntryType eventType)
        {
            EventLogOperations.Write(message, source, eventType);
        }
    }
}
