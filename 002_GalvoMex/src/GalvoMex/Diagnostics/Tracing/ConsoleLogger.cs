/*
 * Writes trace entries to standard output. Each line holds the timestamp, severity, category and
 * message, and LogSeverity.Debug is passed to the base Tracer.
 */
using System;
using System.Diagnostics;

namespace GalvoMex.Diagnostics.Tracing
{
	internal class ConsoleLogger : Tracer
	{
		#region methods

		/// <summary>
		/// The separator argument is not used here; only the format string joins the four fields.
		/// </summary>
		protected override string FormatMessage(LogEntry entry, string separator)
		{
			string s = string.Format(ey.acf(60508), entry.Timestamp, entry.Severity, entry.Category, entry.Message);
			return s;
		}

		protected override void PerformLog(string formattedLogMessage)
		{
			Console.WriteLine(formattedLogMessage);
		}	
		#endregion methods

		#region constructor
		public ConsoleLogger()
			: base(LogSeverity.Debug)
		{ }
		#endregion constructor
	}

}
