/*
 * Writes messages to the Windows event log, creating the source under the Application log if it
 * does not exist; any failure is swallowed silently.
 */
using System;
using System.Diagnostics;

namespace GalvoMex
{
	public static class EventLogOperations
	{
		private static string _defaultSource;

		public static string DefaultSource
		{
			get
			{
				return _defaultSource;
			}
			set
			{
				_defaultSource = value;
			}
		}

		public static void Write(string message, EventLogEntryType eventType)
		{
			// DefaultSource stays null until it is set.
			Write(message, DefaultSource, eventType);
		}

		public static void Write(string message, string source, EventLogEntryType eventType)
		{
			try
			{
				if (!EventLog.SourceExists(source))
				{
					EventLog.CreateEventSource(source, "Application");
				}
				EventLog.WriteEntry(source, message, eventType);
			}
			catch (Exception)
			{
			}
		}
	}
}
