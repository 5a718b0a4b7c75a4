/*
 * Reports every exception to the event log through EventLogOperations. The entry type is always
 * Error, and the given source is passed through.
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

		private static void WriteToEventLog(string message, string source, EventLogEntryType eventType)
		{
			EventLogOperations.Write(message, source, eventType);
		}
	}
}
